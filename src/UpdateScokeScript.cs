/*
 * Component whose Start and OnGUI have empty bodies.
 */
using UnityEngine;

public class UpdateScokeScript : MonoBehaviour {
    private string text = string.Empty;
    void Start()
    {

    }

    void OnGUI()
    {
    }
}
