/*
 * Shows a floating "+value" popup when the Player enters this trigger, borrowing an idle object
 * from the scene object named CoinsContainer. Update looks that container up by name each frame
 * until it is found. OnTriggerEnter then takes the first idle popup, moves it one unit above this
 * label, writes the collectable's value into both of its texts, and plays it.
 */
using UnityEngine;

public class Ui3DCoinLabel : MonoBehaviour {
    public Collectable collectable;

    public BoxCollider myCollider;
    public Color textColor;
    private Ui3DCoinContainer coinsContainer;

    void Update() {
        if (coinsContainer == null) {
            GameObject container = GameObject.Find("CoinsContainer");

            if (container != null) {
                coinsContainer = container.GetComponent<Ui3DCoinContainer>();
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {

            for (int i = 0; i < coinsContainer.objects.Length; i++) {
                Animation animation = coinsContainer.objects[i].GetComponent<Animation>();

                // A popup counts as busy while its Animation plays; if every popup is busy, this
                // pickup shows no popup.
                if (!animation.isPlaying) {
                    coinsContainer.objects[i].transform.position = this.transform.position + Vector3.up;
                    coinsContainer.objects[i].transform.FindChild("Text1").GetComponent<UnityEngine.UI.Text>().text = "+" + (int) collectable.value;

                    // Only the second text gets this label's colour, so one coin type can recolour
                    // a shared popup.
                    UnityEngine.UI.Text text2Label = coinsContainer.objects[i].transform.FindChild("Text2").GetComponent<UnityEngine.UI.Text>();
                    text2Label.color = textColor;
                    text2Label.text = "+" + (int) collectable.value;

                    coinsContainer.objects[i].SetActive(true);
                    animation.Play();
                    break;
                }
            }
        }
    }
}
