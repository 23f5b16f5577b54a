/*
 * Watches for targetObj on this plate. On entry it sets targetOnPlate, plays the switch sound once
 * per landing, and moves spawnTarget to the plate's position plus spawnOffset. On exit it clears
 * both the flag and the sound guard.
 */
using UnityEngine;
using DorvaDex.Sound;

public class item_Swith : MonoBehaviour
{
    public bool targetOnPlate;
    [SerializeField] GameObject targetObj;      //反応させるオブジェクトを入れる
    [Header("出現対象と位置オフセット")]
    public Transform spawnTarget;
    public Vector3 spawnOffset = new Vector3(3, 3, 3);

    public bool isPlaySound;

    GameObject soundManager;
    ItemSoundManager itemSoundManager;


    private void Start()
    {
        soundManager = GameObject.Find("SoundManager");
        itemSoundManager = soundManager.GetComponent<ItemSoundManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == targetObj)                      //当たったものを入れるべきものだったら
        {
            targetOnPlate = true;
            Debug.Log("乗った");
            if (!isPlaySound)
            {
                itemSoundManager.SoundSwitchOn();
                isPlaySound = true;
            }
            if (spawnTarget != null)
            {
                spawnTarget.position = transform.position + spawnOffset;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == targetObj)
        {
            targetOnPlate = false;
            // Clearing the guard lets the sound play again the next time the object lands.
            isPlaySound = false;
            Debug.Log("おりた");
        }
    }
}
