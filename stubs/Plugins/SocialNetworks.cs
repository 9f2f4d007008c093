// Stand-in for the social-network (Facebook, Twitter) and device-gallery plug-ins: a shared or saved picture is
// copied into a folder under the data folder (shared/<network>/, gallery/) and reported as a success; nothing is sent anywhere.
using System;
using System.IO;
using UnityEngine;

public static class SocialNetworks
{
    public static bool Post(string network, string picturePath, string message)
    {
        return Keep(picturePath, Path.Combine("shared", network), network + " post \"" + message + "\"");
    }

    public static bool SaveToGallery(string picturePath)
    {
        return Keep(picturePath, "gallery", "gallery");
    }

    private static bool Keep(string picturePath, string folder, string what)
    {
        try
        {
            // a relative picture path is where Application.CaptureScreenshot puts it: the data folder
            string source = Path.Combine(Host.DataFolder, picturePath);
            if (!File.Exists(source))
            {
                source = Path.GetFullPath(picturePath);
            }
            string target = Path.Combine(Host.DataFolder, folder);
            Directory.CreateDirectory(target);
            target = Path.Combine(target, "picture" + (Directory.GetFiles(target).Length + 1) + Path.GetExtension(source));
            File.Copy(source, target, true);
            Debug.Log("Picture kept for " + what + ": " + target);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Picture not kept for " + what + ": " + e.Message);
            return false;
        }
    }
}
