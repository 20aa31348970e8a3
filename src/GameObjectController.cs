/*
 * Offers two public methods: destroy this component's GameObject, or deactivate it.
 */
using UnityEngine;

public class GameObjectController : MonoBehaviour {
    public void Destroy() {
        Destroy(this.gameObject);
    }

    public void Deactivate() {
        this.gameObject.SetActive(false);
    }
}
