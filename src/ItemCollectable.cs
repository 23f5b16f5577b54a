/*
 * When an object tagged Player enters this trigger, it passes itemID to the itemget_open
 * singleton's CollectItem and then destroys this pickup.
 */
using UnityEngine;

public class ItemCollectable : MonoBehaviour
{
    public int itemID;                                      //アイテムのID

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))                     //プレイヤーがアイテムに触れたら
        {
            Debug.Log($"Item {itemID} collected!");
            itemget_open.Instance.CollectItem(itemID);      //アイテムを取得
            Destroy(gameObject);                               //アイテムを消す
        }
    }
}
