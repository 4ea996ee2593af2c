// Stand-in for the game publisher's Facebook wrapper (FacebookKA, over the Facebook SDK): no SDK, no
// network. Each call is logged (Debug.Log "Facebook: ...") and kept as plain state; the game
// subscribes to no callbacks.
using UnityEngine;

public class FacebookKA : MonoBehaviour
{
    public bool IsLoggedIn { get; private set; }
    public int PostsShared { get; private set; }

    public static void RegisterForAdsinstalls() { Debug.Log("Facebook: register app install"); }

    public void CallFBLogin() { IsLoggedIn = true; Debug.Log("Facebook: login"); }

    /// <summary>Checks the page like and opens the game's Facebook page.</summary>
    public void LoggerPreLikes() { Debug.Log("Facebook: open page"); }

    public void PrintScore(string link, string title, string caption, string description, string picture)
    {
        PostsShared++;
        Debug.Log("Facebook: share \"" + title + "\" " + caption + " | " + description + " | " + link + " | " + picture);
    }
}
