/*
 * Keeps the given object as its label, but View is empty, so nothing is displayed.
 */
using UnityEngine;

public class UserProfile_LeaderIcon : UserProfile_Base
{

    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;
    }

    public override void View()
    {
        
    }

}
