// Stand-in for the FMOD low-level C# API (namespace FMOD; the native library cannot be had here): result codes, their texts, 3D attributes.
namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_INVALID_HANDLE,
		ERR_INVALID_PARAM,
		ERR_EVENT_NOTFOUND,
	}

	public static class Error
	{
		public static string String(RESULT errcode)
		{
			switch (errcode)
			{
				case RESULT.OK: return "No errors.";
				case RESULT.ERR_INVALID_HANDLE: return "An invalid object handle was used.";
				case RESULT.ERR_INVALID_PARAM: return "An invalid parameter was passed to this function.";
				case RESULT.ERR_EVENT_NOTFOUND: return "The requested event, parameter, bus or vca could not be found.";
				default: return "Unknown error.";
			}
		}
	}

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR velocity;
		public VECTOR forward;
		public VECTOR up;
	}
}
