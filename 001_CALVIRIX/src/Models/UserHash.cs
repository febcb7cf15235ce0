/*
 * Derives an email and a hash from a user name. Neither value is stored; both are recomputed on
 * every read, so changing UserName changes both.
 */
using CALVIRIX.Helpers;

namespace CALVIRIX.Models
{
    public class UserHash
    {
        public UserHash()
        {
        
        }



        public UserHash(string user)
        {
            UserName = user;
        }

        public string UserName { get; set; }
        public string Email {
            get
            {
                return UserName + "@campus.example";
            }
        }
        /// <summary>
        /// Built from Email and Settings.SerectKey through Util.GenerateHashKey each time it is
        /// read.
        /// </summary>
        public string Hash
        {
            get {
                return Util.GenerateHashKey(Email, Settings.SerectKey);
            }
        }



    }
}
