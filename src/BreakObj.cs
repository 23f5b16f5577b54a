/*
 * Shows a prompt label over this object while the player stands in its trigger, and when F is
 * pressed spawns a copy of OriginPertner near the player and removes this object. The trigger
 * callbacks set isContacted and swap between the two materials. Update reads isContacted each
 * frame to either handle the key press or show and place the label. isBroke makes the break happen
 * once, even though the object survives two more seconds.
 */
using UnityEngine;
using TMPro;
using System;
using DorvaDex.Sound;
using CriWare;
public class BreakObj : MonoBehaviour
{
    private bool isContacted = false;
    private bool isBroke = false;
    [SerializeField] Material defaultColor = null;
    [SerializeField] Material changedColor = null;
    [SerializeField] GameObject OriginPertner = null;
    [SerializeField] Vector3 PertnerVector3 = new Vector3(1.5f, 1.7f, 0);
    [SerializeField] GameObject Player = null;
    [SerializeField] RectTransform rectTrans;
    [SerializeField] TextMeshProUGUI FUI;
    [SerializeField] Canvas FCanvas;

    // Start is called before the first frame update
    void Start()
    {
        FUI.gameObject.SetActive(false);
        this.GetComponent<MeshRenderer>().material = defaultColor;
        rectTrans = FUI.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // The key only works while the player is in contact and before the first break; setting
        // isBroke below stops a repeat press during the 2 s before destruction from spawning a
        // second copy.
        if (Input.GetKeyDown("f") && isContacted && !isBroke)
        {
            //障害物を壊す------------------------------------------------------------
            FUI.gameObject.SetActive(false);
            this.GetComponent<MeshRenderer>().material = defaultColor;
            Debug.Log("破壊！");
            // The spawn point is offset from the player, not from this object: a player at (10, 0,
            // 5) with the default offset gives (11.5, 1.7, 5).
            GameObject ins = Instantiate(OriginPertner, PertnerVector3 + Player.transform.position, Quaternion.identity);
            // The prefab must carry a BoxCollider or this throws.
            ins.GetComponent<BoxCollider>().isTrigger = true;
            isBroke = true;
            // This object lasts 2 s and the spawned copy lasts 2.5 s.
            Destroy(gameObject, 2f);
            Destroy(ins, 2.5f);
            //-------------------------------------------------------------------------
        }

        // The return skips the hiding block below while the label is in use.
        if (!isBroke && isContacted)
        {
            //ボタンを表示する---------------------------------------------------------
            FUI.gameObject.SetActive(true);
            // The object's world position is converted to a screen point, then shifted 40 right
            // and 30 up.
            rectTrans.position = RectTransformUtility.WorldToScreenPoint(Camera.main, gameObject.transform.position);
            Vector3 moveFUI = new Vector3(40f, 30f, 0f);
            rectTrans.position += moveFUI;
            //-------------------------------------------------------------------------
            return;
        }
        if (!isContacted)
        {
            FUI.gameObject.SetActive(false);
        }

    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            // Inside the tag check this always evaluates to true.
            isContacted = other.gameObject.tag.Equals("Player");
            this.GetComponent<MeshRenderer>().material = changedColor;

        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // Inside the tag check this always evaluates to false.
            isContacted = !other.gameObject.tag.Equals("Player");
            this.GetComponent<MeshRenderer>().material = defaultColor;
        }
    }
}
