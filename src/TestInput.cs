/*
 * Shows the time of each left mouse button release in a GUIText.
 */
using UnityEngine;

public class TestInput : MonoBehaviour
{
    GUIText text;
	// Use this for initialization
	void Start ()
	{
        text = GetComponent<GUIText>();
	}
	
	void Update ()
	{
        if (Input.GetMouseButtonUp(0))
        {
            text.text = "button 0 up " + Time.time;
        }
	}
}
