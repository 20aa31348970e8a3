/*
 * Shows or hides two sets of GameObjects and recolors Text elements to match a Toggle's on state.
 * Start falls back to a Toggle on the same GameObject, then applies the current state once.
 * OnValueChanged must be called again whenever the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Toggle Graphics", 60)]
public class UiToggle : MonoBehaviour {
    public Toggle toggle;
    public GameObject[] visibleAtToggleOn;
    public GameObject[] visibleAtToggleOff;
    public ToggleTextColor[]textColorAtToggleOn;
    public ToggleTextColor[]textColorAtToggleOff;

    [System.Serializable]
    public class ToggleTextColor {
        public Text text;
        public Color color;
    }

    void Start () {
        if(toggle == null) {
            toggle = GetComponent<Toggle>();
        }
        OnValueChanged();
    }

    public void OnValueChanged() {
        // If no Toggle was assigned or found, nothing is changed.
        if (toggle != null) {
            for(int i=0; i<visibleAtToggleOn.Length; i++)
            {
                visibleAtToggleOn[i].SetActive(toggle.isOn);
            }
            
            for(int i=0; i<visibleAtToggleOff.Length; i++)
            {
               visibleAtToggleOff[i].SetActive(!toggle.isOn);
            };
            
            // Each call applies only one color list, so a Text needs entries in both lists to
            // switch colors back and forth.
            if(toggle.isOn)
            {
                for(int i=0; i<textColorAtToggleOn.Length; i++)
                {
                   textColorAtToggleOn[i].text.color = textColorAtToggleOn[i].color;
                };
            }
            else
            {
                for(int i=0; i<textColorAtToggleOff.Length; i++)
                {
                   textColorAtToggleOff[i].text.color = textColorAtToggleOff[i].color;
                };
            }
        }
    }
}
