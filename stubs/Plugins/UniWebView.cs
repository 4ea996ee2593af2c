// Stand-in for the UniWebView plugin (an in-app web view component): no page is shown or loaded.
// It keeps its state (url, showing, tool bar) and logs each call; the game subscribes to no events.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public string url;
    public bool IsShowing { get; private set; }
    public bool ToolBarShown { get; private set; }

    public void Load() { Debug.Log("UniWebView: load " + url); }
    public void Load(string aUrl) { url = aUrl; Load(); }
    public void Show() { IsShowing = true; Debug.Log("UniWebView: show " + url); }
    public void Hide() { IsShowing = false; Debug.Log("UniWebView: hide " + url); }
    public void ShowToolBar(bool animate) { ToolBarShown = true; Debug.Log("UniWebView: show tool bar"); }
    public void HideToolBar(bool animate) { ToolBarShown = false; Debug.Log("UniWebView: hide tool bar"); }
}
