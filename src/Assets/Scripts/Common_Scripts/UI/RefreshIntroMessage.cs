/*
 * Fetches the required tk2dTextMesh on Start and passes control to RefreshText, which only checks
 * that the mesh was found.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class RefreshIntroMessage : MonoBehaviour
{
    private tk2dTextMesh introMessage;

    private void Start()
    {
        introMessage = GetComponent<tk2dTextMesh>();
        
        RefreshText();
    }

    private void RefreshText()
    {
        if (introMessage == null)
        {
            return;
        }
    }
}
