/*
 * Keeps RaiseTool's terrain stroke and swaps only the selection sound.
 */
using UnityEngine;

public class DigTool : RaiseTool
{
    public override void Selected(bool selectedByUser)
    {
        if (selectedByUser)
            SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectDig);
    }
}
