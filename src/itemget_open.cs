using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the IDs of the items the player has collected.
/// </summary>
public class itemget_open : MonoBehaviour
{
    public static itemget_open Instance;

    public List<int> collectedItems = new List<int>();    //取得したアイテムのID

    private void Awake()
    {
        Instance = this;
    }

    public void CollectItem(int itemID)
    {
        collectedItems.Add(itemID);
    }
}
