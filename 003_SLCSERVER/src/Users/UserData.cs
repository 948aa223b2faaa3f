/*
 * Holds one user's name, password, IP address and registration date as strings, all null until
 * set. It is marked serializable so that UserManager can write its list of these objects to disk.
 * The password is stored exactly as given, and UserManager.AddUser swaps in the encoded form
 * before the user is listed.
 */
using System;

namespace SLC_SERVER.Users
{
    [Serializable()]
    class UserData
    {
        string UserName;
        string Password;
        string IPAddress;
        string RegisteredDate;

        //Constructor
        public UserData()
        {
            UserName = null;
            Password = null;
            IPAddress = null;
            RegisteredDate = null;
        }
        
        //Setters
        public void SetUserName(string userName)
        {
            UserName = userName;
        }
        public void SetPassword(string password)
        {
            Password = password;
        }
        public void SetIPAddress(string ipAddress)
        {
            IPAddress = ipAddress;
        }
        public void SetRegisteredDate(string registeredDate)
        {
            RegisteredDate = registeredDate;
        }
        /// <summary>
        /// Goes through each single setter in turn, so it stores the same values as four separate
        /// calls.
        /// </summary>
        public void SetAllUserData(string userName, string password, string ipAddress, string registeredDate)
        {
            SetUserName(userName);
            SetPassword(password);
            SetIPAddress(ipAddress);
            SetRegisteredDate(registeredDate);
        }
        
        //Getters
        public string GetUserName()
        {
            return UserName;
        }
        public string GetPassword()
        {
            // Once the user has been added through UserManager.AddUser, this returns the encoded
            // password rather than the plain text.
            return Password;
        }
        public string GetIPAddress()
        {
            return IPAddress;
        }
        public string GetRegisteredDate()
        {
            return RegisteredDate;
        }
    }
}
