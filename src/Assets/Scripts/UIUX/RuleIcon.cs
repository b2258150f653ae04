/*
 * Drives one rule display: Awake finds the "Image" and "Text" children, and the write-only Anim
 * and Text properties play a sprite animation clip by name and set the label.
 */
using UnityEngine;

public class RuleIcon : MonoBehaviour {
    //Private Fields
    //--------------
    private tk2dSpriteAnimator anim;
    private tk2dTextMesh textMesh;

    //Unity: Awake
    //------------
    void Awake(){
        anim = transform.FindChild ("Image").GetComponent<tk2dSpriteAnimator> ();
        textMesh = transform.FindChild ("Text").GetComponent<tk2dTextMesh> ();
    }

    //Public Properties
    //----------------

    //Property: Anim 
    //------------
    public string Anim{
        set { anim.Play (value); }
    }

    //Property: Text 
    //------------
    public string Text{
        set { textMesh.text = value; }
    }
}
