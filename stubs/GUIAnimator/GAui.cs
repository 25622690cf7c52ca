// Stand-in for GUI Animator's GAui (a UI animation package): no animation, moving in shows the
// object (and every child for SelfAndChildren/Both), moving out hides it.
using UnityEngine;

public class GAui : MonoBehaviour
{
    public void MoveIn(GUIAnimSystem.eGUIMove how = GUIAnimSystem.eGUIMove.SelfAndChildren)
    {
        gameObject.SetActive(true);
        if (how != GUIAnimSystem.eGUIMove.Self)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    public void MoveOut(GUIAnimSystem.eGUIMove how = GUIAnimSystem.eGUIMove.SelfAndChildren)
    {
        gameObject.SetActive(false);
    }
}
