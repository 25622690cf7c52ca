/*
 * Per-weapon input scheme choice; weaponName is another name for Name.
 */
using UnityEngine;

[System.Serializable]
public class InputSetting
{
    public InputerSwitcher.Type type;
    public string Name;
    public string weaponName { get { return Name; } set { Name = value; } }
    public float autoAimRadius = 5;
}
