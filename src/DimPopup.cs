/*
 * Animator popup that turns itself off as soon as its outro starts and does nothing when the outro
 * ends.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

public class DimPopup : AnimatorPopup
{
    protected override void OnOutroStart()
    {
        isOn = false;
    }

    protected override void OnOutroEnd()
    {
    }
}
