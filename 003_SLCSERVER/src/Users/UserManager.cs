using System;
using System.IO;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace SLC_SERVER.Users
{
    [Serializable()]
    class UserManager
    {
        ArrayList Users = null;
        string DataFile = null;
        public UserManager()
        {
            DataFile = Application.StartupPath + "\\Data\\users.dat";

            Load();
        }

        public void Load()
        {
            lock (this)
            {
                try
                {
                    // A missing file, as on first run, yields an empty list rather than an error.
                    Users = (ArrayList)BinarySerialization.Deserialize(DataFile);
                }
                catch (FileNotFoundException)
                {
                    Users = new ArrayList();
                }
                catch (Exception e)
                {
                    // The file stays as it is: an unreadable list is not saved over the users in it
                    Users = new ArrayList();
                    MessageBox.Show("Unable to read " + DataFile + ": " + e.Message,
                             "Users", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        public bool AddUser(UserData User)
        {
            // Duplicates are judged by name alone. The caller's own object has its password
            // replaced by the encoded form.
            if (!Users.Cast<UserData>().Any(userData => userData.GetUserName() == User.GetUserName()))
            {             
                User.SetPassword(EncryptorDecryptor.Encrypt(User.GetPassword()));                
                Users.Add(User);
                return true;
            }
            MessageBox.Show("User with same Information already exist",
                     "User Already Exist", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return false;
        }

        public bool IsUserExist(string UserName, string Password)
        {
            // A matching name with a wrong password keeps searching, so true needs both to match
            // on one entry.
            foreach (UserData userData in Users)
                if (
                    (userData.GetUserName() == UserName) &&
                    (EncryptorDecryptor.Decrypt(userData.GetPassword()) == Password)
                    )       
                    return true;            
            return false;
        }

        public bool DeleteUser(string UserName)
        {
            foreach (UserData userData in Users)
                if (userData.GetUserName() == UserName)
                {
                    // Returning straight after Remove avoids advancing the enumerator over a
                    // changed ArrayList, which would throw; only the first match is removed.
                    Users.Remove(userData);
                    return true;
                }
            return false;
        }
        
        public void SaveData()
        {
            BinarySerialization.Serialize(DataFile, Users);

            // Reloading makes the in-memory list exactly what the file now holds.
            Load();
        }
        
        public ArrayList GetAllUsers()
        {
            // Returns the live list, so a caller's changes are saved by SaveData.
            if(Users != null)
                return Users;
            else
                MessageBox.Show("No User Exist", "No User");

            return null;
        }
    }
}
