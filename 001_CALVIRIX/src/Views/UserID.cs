/*
 * Holds one settable string id in an object that starts empty and is filled in afterward.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public class UserID
    {
        public string id { get; set; }
        public UserID() { }
    }
}
