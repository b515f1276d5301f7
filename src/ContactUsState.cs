/*
 * A contact menu state whose methods open an e-mail draft through the system mail handler and two
 * web pages in the browser.
 */
using UnityEngine;
using System.Diagnostics;

namespace Z
{
    public class ContactUsState : UIState
    {
        public void SendEmail()
        {
            // OpenURL hands the mailto URI to the system's mail client (Process.Start(string) does
            // not go through the shell on .NET, so it fails on the address).
            Application.OpenURL("mailto:feedback@studio.example?Subject=[Player Feedback]");
        }

        public void OpenForum()
        {
            Application.OpenURL("http://board.studio.example/index.php?board=12.0");
        }

        public void OpenTieba()
        {
            Application.OpenURL("http://tieba.baidu.com/f?kw=%E5%8E%9F%E7%94%9F%E4%BD%93%E6%B8%B8%E6%88%8F&ie=utf-8");
        }
    }
}
