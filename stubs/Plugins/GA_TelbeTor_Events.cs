// Stand-in for the game's analytics component over the Google Analytics plugin (GA_TelbeTor_Events):
// nothing is sent. Each event is logged as "GA: <method> <args...>" with Debug.Log.
using UnityEngine;

public class GA_TelbeTor_Events : MonoBehaviour
{
    static void Send(string name, params object[] args)
    {
        Debug.Log("GA: " + name + (args.Length == 0 ? "" : " " + string.Join(" ", System.Array.ConvertAll(args, a => a == null ? "" : a.ToString()))));
    }

    public void GA_OpenApp(string kind) { Send("GA_OpenApp", kind); }
    public void GA_Quit(bool quit) { Send("GA_Quit", quit); }
    public void GA_Login(string how) { Send("GA_Login", how); }
    public void GA_Career() { Send("GA_Career"); }
    public void GA_Shop(string category, string item, string price) { Send("GA_Shop", category, item, price); }
    public void GA_PlayStart(string track, string car, string stars) { Send("GA_PlayStart", track, car, stars); }
    public void GA_PlayEnd(string track, string car, string stars, string gain, string position) { Send("GA_PlayEnd", track, car, stars, gain, position); }
    public void GA_Social(string network, string action) { Send("GA_Social", network, action); }
    public void GA_IAP_Purchase(string result) { Send("GA_IAP_Purchase", result); }
}
