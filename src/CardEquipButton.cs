/*
 * Lets a card's equip button ask listeners to unequip the item named after its GameObject, but
 * only once Initialize has supplied a handler.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public delegate void CardEquipButtonEvent(string name);

public class CardEquipButton : MonoBehaviour {
    public static event CardEquipButtonEvent UnEquip;

    private EquipmentHandler equipmentHandler;

    public void Initialize(EquipmentHandler equipmentHandler) {
        this.equipmentHandler = equipmentHandler;
    }

    public void Remove() {
        Debug.Log(name);
        if(equipmentHandler == null) {
            return;
        }

        // A button named Shotgun never raises UnEquip.
        if(name.Equals("Shotgun")) {
            return;
        }

        if(UnEquip != null) {
            UnEquip(name);
        }
    }
}
