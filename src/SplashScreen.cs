/*
 * Splash screen shown first; it adds nothing to the base Screen.
 */
using UnityEngine;

public class SplashScreen : Screen
{
    protected override string ScreenName => "SplashScreen";

    public SplashScreen(Transform screenContainer): base(screenContainer)
    {

    }
}
