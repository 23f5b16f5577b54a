/*
 * Holding LeftShift charges power up to Maxpower, and the slider shows it as a fraction. Releasing
 * the key throws a CoinObj copy along the player's forward direction with an upward tilt scaled by
 * power. After each throw a cooldown disables use, and use comes back only while Coin stays above
 * zero.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SasoiItem : MonoBehaviour
{
    [SerializeField] private int Coin;
    [SerializeField] private float Maxpower = 9;
    [SerializeField] private GameObject CoinObj = null;
    [SerializeField] private Transform PlayerThrowPosition = null;
    [SerializeField] private Transform Player;
    [SerializeField] private float power = 0;
    [SerializeField] private float Itemcooltime = 1;
    [SerializeField] private bool AnableUse = true;
    [SerializeField] private Slider powerMeterslider;

    // Start is called before the first frame update
    void Start()
    {
        power = 0;
        powerMeterslider.value = 0 ;
    }

    // Update is called once per frame
    void Update()
    {
      
        // The slider shows power as a fraction from 0 to 1.
        powerMeterslider.value = power/Maxpower;
        

        if (Input.GetKeyDown(KeyCode.LeftShift) && AnableUse == true)
        {
            Debug.Log("力を溜めるよ！");
        }
        if (Input.GetKey(KeyCode.LeftShift) && AnableUse == true)
        {
            if (power < Maxpower)
            {
                // Charging adds a fixed amount per frame, so its speed depends on frame rate: at
                // 60 fps, reaching 9 takes 180 frames, or 3 s.
                power = power +0.05f;
            }
            // Clamps the last overshoot: 8.98 plus 0.05 becomes 9.
            if (power > Maxpower)
            {
                power = Maxpower;
            }
        }
        if (Input.GetKeyUp(KeyCode.LeftShift) && AnableUse == true)
        {
            StartCoroutine(ThrowingCoin(power));
        }
    }

    public IEnumerator ThrowingCoin(float Power)
    {
        Vector3 throwdir = Player.forward;
        // The forward vector's own y is replaced. Because the whole vector is then scaled by
        // Power, power 9 gives an impulse of 9 along forward and 0.27 × 9 = 2.43 upward.
        throwdir.y = Power * 0.03f;
        GameObject coinInstance = Instantiate(CoinObj, PlayerThrowPosition.position,  Quaternion.identity);
        coinInstance.GetComponent<Rigidbody>().AddForce(throwdir * Power, ForceMode.Impulse);
        Destroy(coinInstance, 30f);
        Coin--;
        Debug.Log("投げたよ！powerは" + power.ToString());
        AnableUse = false;
        // Power is reset before the wait, so the slider drops during the cooldown.
        power = 0f;
        yield return new WaitForSeconds(Itemcooltime);
        // When Coin reaches zero, AnableUse stays false and no more throws happen.
        if (Coin > 0)
        {
            AnableUse = true;
        }
    }
}
