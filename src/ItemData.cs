/*
 * Abstract base for shop items: id, text, icon, diamond price and buy action.
 */
using UnityEngine;

public abstract class ItemData
{
    public int id;
    public string title;
    public string des;
    public string iconName;
    public int diamond;

    public abstract void onBuy();
}
