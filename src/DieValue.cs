/*
 * Stores one public integer value on a game object as a component.
 */
using UnityEngine;


public class DieValue : MonoBehaviour
{


    public int dieValue;

}
