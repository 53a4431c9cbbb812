using Microsoft.VisualBasic.ApplicationServices;

namespace CommissionReview.My
{
    // NOTE: This file is auto-generated; do not modify it directly.  To make changes,
    // or if you encounter build errors in this file, go to the Project Designer
    // (go to Project Properties or double-click the My Project node in
    // Solution Explorer), and make changes on the Application tab.
    //
    internal class MyApplication : ConsoleApplicationBase
    {
    }
}
