// Stand-in for GUI Animator's GAui (a UI animation package): no animation, moving in shows the
// object (and its child GAui elements for SelfAndChildren/Both), moving out hides it.
using UnityEngine;

public class GAui : MonoBehaviour
{
    public void MoveIn(GUIAnimSystem.eGUIMove how = GUIAnimSystem.eGUIMove.SelfAndChildren)
    {
        gameObject.SetActive(true);
        if (how != GUIAnimSystem.eGUIMove.Self)
        {
            foreach (GAui g in GetComponentsInChildren<GAui>(true))
            {
                g.gameObject.SetActive(true);
            }
        }
    }

    public void MoveOut(GUIAnimSystem.eGUIMove how = GUIAnimSystem.eGUIMove.SelfAndChildren)
    {
        gameObject.SetActive(false);
    }
}
