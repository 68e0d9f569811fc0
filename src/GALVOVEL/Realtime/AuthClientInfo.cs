/*
 * Holds the client credentials and device details as plain strings, with a field-by-field copy
 * through ICloneable.
 */
using System;

namespace GALVOVEL.Realtime
{
	public class AuthClientInfo : ICloneable
	{
		public string ClientAppId;
		public string AccessToken;
		
		public string OsVersion;
		public string Device;
		public string ClientDate;
		public string Signature;
		public string SDKVersion;
		
		/// <summary>
		/// Copies each field into a new instance; strings are immutable, so sharing their
		/// references is enough.
		/// </summary>
		public object Clone()
		{
			return new AuthClientInfo
			{
				ClientAppId = ClientAppId,
				AccessToken = AccessToken,
				
				OsVersion = OsVersion,
				Device = Device,
				ClientDate = ClientDate,
				Signature = Signature,
				SDKVersion = SDKVersion,
			};
		}

		/// <summary>
		/// Every field starts as an empty string rather than null.
		/// </summary>
		public AuthClientInfo()
		{
			ClientAppId = string.Empty;
			AccessToken = string.Empty;
			
			OsVersion = string.Empty;
			Device = string.Empty;
			ClientDate = string.Empty;
			Signature = string.Empty;
			SDKVersion = string.Empty;
		}
	}
}
