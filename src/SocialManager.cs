/*
 * Takes a screenshot and shares it to Facebook, Twitter or the gallery through a State machine
 * that advances one step per frame in Update. Other code starts it by setting State to one of the
 * three request values. The manager then hides its popups and raises ShowWatermark, captures on
 * the next frame, then drops the watermark and shows the uploading popup. On the final frame it
 * calls SocialNetworks and reports the outcome in the alert popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialManager : MonoBehaviour
{
    private const string ScreenshotFile = "screenshot.png";
    private const string PostMessage = "Check out the home I renovated!";

    public enum States
    {
        None,
        FacebookScreenshotReq,
        TwitterScreenshotReq,
        GalleryScreenshotReq,
        Capturing,
        Captured,
        Sharing
    }

    public States State { get; set; }
    public bool ShowWatermark { get; set; }

    /// <summary>
    /// Remembers which request started the run, since State moves on to Capturing.
    /// </summary>
    private States _request;

    public void ClosePopups()
    {
        GameLogic.Current.CameraPopup.SetActive(false);
        GameLogic.Current.CameraUploading.SetActive(false);
        GameLogic.Current.CameraAlert.SetActive(false);
        ShowWatermark = false;
    }

    public void ButtonSocialPressed()
    {
        ClosePopups();
        GameLogic.Current.CameraPopup.SetActive(true);
    }

    void Update()
    {
        switch (State)
        {
            case States.FacebookScreenshotReq:
            case States.TwitterScreenshotReq:
            case States.GalleryScreenshotReq:
                // show the watermark for a frame before the capture
                _request = State;
                // ClosePopups clears ShowWatermark, so it must come before the watermark is turned
                // on.
                ClosePopups();
                ShowWatermark = true;
                State = States.Capturing;
                break;
            case States.Capturing:
                Application.CaptureScreenshot(ScreenshotFile);
                State = States.Captured;
                break;
            case States.Captured:
                ShowWatermark = false;
                // The uploading popup appears only for the two networks; saving to the gallery
                // skips it.
                GameLogic.Current.CameraUploading.SetActive(_request != States.GalleryScreenshotReq);
                State = States.Sharing;
                break;
            case States.Sharing:
                // Share runs two frames after CaptureScreenshot was called, not in the same frame.
                Share();
                State = States.None;
                break;
        }
    }

    private void Share()
    {
        string outcome;
        if (_request == States.GalleryScreenshotReq)
        {
            outcome = SocialNetworks.SaveToGallery(ScreenshotFile) ? "Your picture has been saved to the gallery." : "Sorry! The picture couldn't be saved.";
        }
        else
        {
            // Any request other than Facebook is treated as Twitter here.
            string network = _request == States.FacebookScreenshotReq ? "Facebook" : "Twitter";
            outcome = SocialNetworks.Post(network, ScreenshotFile, PostMessage) ? "Your picture has been posted to " + network + "." : "Sorry! The picture couldn't be posted to " + network + ".";
        }
        GameLogic.Current.CameraUploading.SetActive(false);
        GameLogic.Current.CameraAlert.SetActive(true);
        Transform text = GameLogic.Current.CameraAlert.transform.Find("Text");
        // The outcome text is set only when the alert has a child named Text with a Text
        // component.
        if (text != null && text.GetComponent<Text>() != null)
        {
            text.GetComponent<Text>().text = outcome;
        }
    }
}
