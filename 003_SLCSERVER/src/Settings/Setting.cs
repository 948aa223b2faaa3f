using System;

namespace SLC_SERVER.Settings
{
    /// <summary>
    /// Class that saves the users' Configuration Settings
    /// </summary>
    [Serializable()]
    class Setting
    {
        /// <summary>
        /// Saved with the settings, so renaming this field changes the stored form.
        /// </summary>
        public int ServerPortNumber;
        public Setting()
        {
            
        }
    }
}
