// Stand-in for GUI Animator's GUIAnimSystem (a UI animation package): the one setting the game
// turns off, and the move kinds GAui takes.
public class GUIAnimSystem
{
    public static GUIAnimSystem Instance = new GUIAnimSystem();

    public bool m_AutoAnimation = true;

    public enum eGUIMove
    {
        Self, SelfAndChildren, Both
    }
}
