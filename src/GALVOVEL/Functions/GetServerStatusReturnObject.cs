/*
 * Reads the update type and version from the inherited JSON return value; a failed call yields
 * NONE and an empty version, and any type other than "1" or "2" maps to NONE.
 */
using GALVOVEL;
using GALVOVEL.LitJson;
using GALVOVEL.Utils;

namespace GALVOVEL.Functions {
	public class GetServerStatusReturnObject : GalvovelReturnObject {
		public enum UpdateType
		{
			NONE,
			SELECT_UPDATE,
			FORCE_UPDATE
		}

		public UpdateType GetUpdateType()
		{
			if (!IsSuccess())
			{
				return UpdateType.NONE;
			}

			var updateType = GetReturnValuetoJSON()["type"].ToString();
			switch (updateType)
			{
				case "1":
					return UpdateType.SELECT_UPDATE;
				case "2":
					return UpdateType.FORCE_UPDATE;
			}

			return UpdateType.NONE;
		}

		public string GetVersion()
		{
			if (!IsSuccess())
			{
				return string.Empty;
			}

			return GetReturnValuetoJSON()["version"].ToString();
		}
	}
}
