// Stand-ins for the device plugins: the gallery screenshot (a blank screen-sized texture, then the
// saved path) and the installed-app check. The installed apps are Facebook and Twitter, or the
// comma-separated package list in the environment variable STANDIN_APPS.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GalleryScreenshot
{
    public static event Action<Texture2D> OnScreenshotTaken;
    public static event Action<string> OnScreenshotSaved;

    public static void SaveScreenshot(string fileName, string albumName)
    {
        Engine.Later(() =>
        {
            if (OnScreenshotTaken != null) OnScreenshotTaken(new Texture2D(Screen.width, Screen.height));
            if (OnScreenshotSaved != null) OnScreenshotSaved(Path.Combine(Application.persistentDataPath, fileName + ".jpg"));
        });
    }
}

public static class NativeBinding
{
    public static readonly HashSet<string> installedApps = new HashSet<string>(
        (Environment.GetEnvironmentVariable("STANDIN_APPS") ?? "com.facebook.katana,com.twitter.android").Split(','));

    public static bool AppInstalled(string packageName) { return installedApps.Contains(packageName); }
}
