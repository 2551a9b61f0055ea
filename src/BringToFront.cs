/*
 * Whenever this object is enabled, it moves last among its siblings, so the UI draws it on top.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour {

    void OnEnable() {
        transform.SetAsLastSibling();
    }
}
