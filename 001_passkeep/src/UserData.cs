using System;

namespace passkeep
{
	/// <summary>
	/// One entry of the data file: the user name and the password, each encrypted and in Base64.
	/// </summary>
	internal struct UserData
	{
		public string user;
		public string pass;
	}
}
