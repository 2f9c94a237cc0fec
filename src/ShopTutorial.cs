/*
 * Shows the shop tutorial only while the saved PlayerPrefs step "ShopTutorial" is 0, creating that
 * key at 0 on the first run. Activate prepares the first step, and CompleteStep saves the given
 * step and hides the tutorial, so once a nonzero step is stored, later Activate calls keep it
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopTutorial : MonoBehaviour {

    [SerializeField]
    private List<GameObject> objects;
    [SerializeField]
    private Text upgradeButtonText;
    [SerializeField]
    private List<GameObject> actualObjects;

    public void Activate() {
        bool activate = false;
        int step = 0;

        if (PlayerPrefs.HasKey("ShopTutorial")) {
            step = PlayerPrefs.GetInt("ShopTutorial");
        }
        else {
            PlayerPrefs.SetInt("ShopTutorial", 0);
        }

        print("ShopTutorial step: " + step);
        if (step == 0) {
            activate = true;
        }

        gameObject.SetActive(activate);
        if (activate && step == 0) {
            if (upgradeButtonText != null) {
                // ParseData runs before the lookup, and the Shotgun's level upgrade price is
                // copied into the tutorial's button label.
                WeaponsManager.Instance.ParseData();
                Weapon w = WeaponsManager.Instance.GetWeaponByName("Shotgun");
                upgradeButtonText.text = w.RequiredCoinsForLevelupgrade.ToString();
            }
            objects[0].SetActive(true);
            objects[1].SetActive(false);
            actualObjects[0].SetActive(false);
        }
    }

    public void CompleteStep(int value) {
        PlayerPrefs.SetInt("ShopTutorial", value);
        // Value 1 hides the tutorial's first object and shows the real one it stood in for.
        if(value == 1) {
            objects[0].SetActive(false);
            actualObjects[0].SetActive(true);
        }
        gameObject.SetActive(false);
    }
}
