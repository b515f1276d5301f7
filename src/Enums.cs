/*
 * Game-wide enumerations and two delegate types. Most enums use C# implicit numbering, where a
 * member without a value is one more than the previous member, so member order is part of each
 * value. Unity serializes enum fields as integers, so inserting or reordering members changes what
 * already saved scenes and assets mean. The member at 0 is what a new field or default(T) holds,
 * and that is not always the first name one would expect.
 */
using UnityEngine;
namespace Z
{
	/// <summary>
	/// Numbered from Idle = 0 upward, so Move is 1, Fall is 4, Interact is 7 and JumpAfterTurn is
	/// 13. Adding states only at the end keeps stored numbers stable.
	/// </summary>
	public enum GirlStates
	{
		Idle = 0,
        Move,
        Climb,
        ClimbDown,
        Fall,
		JumpOnSpot,
        JumpForward,
        Interact,
		PutCubyOn,
		ThrowCuby,
        TurnOnSpot,
        MoveFastTurn,
        SideMove,
        JumpAfterTurn,
	}

	/// <summary>
	/// Cuby = 0 is the default, and Cum, Static and Inductor follow as 1, 2 and 3.
	/// </summary>
	public enum InteractiveObjectType
	{
		Cuby = 0,
		Cum,
		Static,
		Inductor,
	}

	/// <summary>
	/// The values are bit-shaped: Both = 3 = Left | Right, so (value &amp; Left) != 0 holds for
	/// Left and for Both. There is no [Flags] attribute and no member at 0, so
	/// default(SidewayWallOrientation) is 0, which names nothing and matches neither side.
	/// </summary>
	public enum SidewayWallOrientation
	{
		Left = 1,
		Right = 2,
		Both = 3,
	}

	/// <summary>
	/// Unlike the wall orientation, Static = 0 is the default and Left and Right are exclusive; 3
	/// has no name here.
	/// </summary>
	public enum RotationDirection
	{
		Static = 0,
		Left = 1,
		Right = 2,
	}

	/// <summary>
	/// Robot = 0 is the default; Biont is 1.
	/// </summary>
	public enum InductorType
	{
		Robot = 0,
		Biont,
		RobotAndBiont,
	}

	/// <summary>
	/// Internal, so only code in this assembly can use it; Once = 0 is the default and PingPong is
	/// 1.
	/// </summary>
	internal enum DynamicBlockType
	{
		Once = 0,
		PingPong,
	}

	/// <summary>
	/// Only None = 0 is named, so a default field holds None and any other stored integer has no
	/// name.
	/// </summary>
	public enum Cutscene
	{
		None = 0,
	}

	/// <summary>
	/// Entry = 0 is the default; Exit is 1.
	/// </summary>
	public enum DoorType
	{
		Entry = 0,
		Exit,
	}

	/// <summary>
	/// Crouch = 0, not Normal, is the default, so an unset MovePose field means Crouch; Normal is 1
	/// and SideWay is 2.
	/// </summary>
	public enum MovePose
	{
		Crouch = 0,
		Normal,
		SideWay,
	}

	/// <summary>
	/// The values are Windows locale identifiers: the low 10 bits give the primary language and the
	/// next 6 bits the sublanguage. For example, EN_US 0x0409 = 1033 and EN_GB 0x0809 = 2057 share
	/// primary 0x09 and differ in sublanguage, 1 against 2. Unknown is -1 and 0 is not a member, so
	/// default(Language) names nothing. A cast from any int compiles, so Enum.IsDefined is needed
	/// to tell a listed code from an unlisted one.
	/// </summary>
	public enum Language
	{
		/// <summary>
		/// Unknown or unspecified language.
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// Afrikaans
		/// </summary>
		AF = 0x0436,
		/// <summary>
		/// Albanian
		/// </summary>
		SQ = 0x041c,
		/// <summary>
		/// Arabic (Saudi Arabia)
		/// </summary>
		AR_SA = 0x0401,
		/// <summary>
		/// Arabic (Iraq)
		/// </summary>
		AR_IQ = 0x0801,
		/// <summary>
		/// Arabic (Egypt)
		/// </summary>
		AR_EG = 0x0c01,
		/// <summary>
		/// Arabic (Libya)
		/// </summary>
		AR_LY = 0x1001,
		/// <summary>
		/// Arabic (Algeria)
		/// </summary>
		AR_DZ = 0x1401,
		/// <summary>
		/// Arabic (Morocco)
		/// </summary>
		AR_MA = 0x1801,
		/// <summary>
		/// Arabic (Tunisia)
		/// </summary>
		AR_TN = 0x1c01,
		/// <summary>
		/// Arabic (Oman)
		/// </summary>
		AR_OM = 0x2001,
		/// <summary>
		/// Arabic (Yemen)
		/// </summary>
		AR_YE = 0x2401,
		/// <summary>
		/// Arabic (Syria)
		/// </summary>
		AR_SY = 0x2801,
		/// <summary>
		/// Arabic (Jordan)
		/// </summary>
		AR_JO = 0x2c01,
		/// <summary>
		/// Arabic (Lebanon)
		/// </summary>
		AR_LB = 0x3001,
		/// <summary>
		/// Arabic (Kuwait)
		/// </summary>
		AR_KW = 0x3401,
		/// <summary>
		/// Arabic (United Arab Emirates)
		/// </summary>
		AR_AE = 0x3801,
		/// <summary>
		/// Arabic (Bahrain)
		/// </summary>
		AR_BH = 0x3c01,
		/// <summary>
		/// Arabic (Qatar)
		/// </summary>
		AR_QA = 0x4001,
		/// <summary>
		/// Armenian
		/// </summary>
		HY = 0x042b,
		/// <summary>
		/// Azeri (Latin)
		/// </summary>
		AZ_AZ_L = 0x042c,
		/// <summary>
		/// Azeri (Cyrillic)
		/// </summary>
		AZ_AZ_C = 0x082c,
		/// <summary>
		/// Basque
		/// </summary>
		EU = 0x042d,
		/// <summary>
		/// Belarusian
		/// </summary>
		BE = 0x0423,
		/// <summary>
		/// Bulgarian
		/// </summary>
		BG = 0x0402,
		/// <summary>
		/// Catalan
		/// </summary>
		CA = 0x0403,
		/// <summary>
		/// Chinese (PRC)
		/// </summary>
		ZH_CN = 0x0804,
		/// <summary>
		/// Chinese (Hong Kong S.A.R.)
		/// </summary>
		ZH_HK = 0x0c04,
		/// <summary>
		/// Chinese (Macau S.A.R.)
		/// </summary>
		ZH_MO = 0x1404,
		/// <summary>
		/// Chinese (Singapore)
		/// </summary>
		ZH_SG = 0x1004,
		/// <summary>
		/// Chinese (Taiwan)
		/// </summary>
		ZH_TW = 0x0404,
		/// <summary>
		/// Croatian
		/// </summary>
		HR = 0x041a,
		/// <summary>
		/// Czech
		/// </summary>
		CS = 0x0405,
		/// <summary>
		/// Danish
		/// </summary>
		DA = 0x0406,
		/// <summary>
		/// Dutch (Netherlands)
		/// </summary>
		NL_NL = 0x0413,
		/// <summary>
		/// Dutch (Belgium)
		/// </summary>
		NL_BE = 0x0813,
		/// <summary>
		/// English (Australia)
		/// </summary>
		EN_AU = 0x0c09,
		/// <summary>
		/// English (Belize)
		/// </summary>
		EN_BZ = 0x2809,
		/// <summary>
		/// English (Canada)
		/// </summary>
		EN_CA = 0x1009,
		/// <summary>
		/// English (Caribbean)
		/// </summary>
		EN_CB = 0x2409,
		/// <summary>
		/// English (India)
		/// </summary>
		EN_IN = 0x4009,
		/// <summary>
		/// English (Ireland)
		/// </summary>
		EN_IE = 0x1809,
		/// <summary>
		/// English (Jamaica)
		/// </summary>
		EN_JM = 0x2009,
		/// <summary>
		/// English (Malaysia)
		/// </summary>
		EN_MY = 0x4409,
		/// <summary>
		/// English (New Zealand)
		/// </summary>
		EN_NZ = 0x1409,
		/// <summary>
		/// English (Republic of the Philippines)
		/// </summary>
		EN_PH = 0x3409,
		/// <summary>
		/// English (Singapore)
		/// </summary>
		EN_SG = 0x4809,
		/// <summary>
		/// English (South Africa)
		/// </summary>
		EN_ZA = 0x1c09,
		/// <summary>
		/// English (Trinidad and Tobago)
		/// </summary>
		EN_TT = 0x2c09,
		/// <summary>
		/// English (United Kingdom)
		/// </summary>
		EN_GB = 0x0809,
		/// <summary>
		/// English (United States)
		/// </summary>
		EN_US = 0x0409,
		/// <summary>
		/// English (Zimbabwe)
		/// </summary>
		EN_ZW = 0x3009,
		/// <summary>
		/// Estonian
		/// </summary>
		ET = 0x0425,
		/// <summary>
		/// Farsi
		/// </summary>
		FA = 0x0429,
		/// <summary>
		/// Finnish
		/// </summary>
		FI = 0x040b,
		/// <summary>
		/// Faroese
		/// </summary>
		FO = 0x0438,
		/// <summary>
		/// French (France)
		/// </summary>
		FR_FR = 0x040c,
		/// <summary>
		/// French (Belgium)
		/// </summary>
		FR_BE = 0x080c,
		/// <summary>
		/// French (Canada)
		/// </summary>
		FR_CA = 0x0c0c,
		/// <summary>
		/// French (Luxembourg)
		/// </summary>
		FR_LU = 0x140c,
		/// <summary>
		/// French (Switzerland)
		/// </summary>
		FR_CH = 0x100c,
		/// <summary>
		/// Irish Gaelic
		/// </summary>
		GD_IE = 0x083c,
		/// <summary>
		/// Scottish Gaelic
		/// </summary>
		GD = 0x043c,
		/// <summary>
		/// German (Germany)
		/// </summary>
		DE_DE = 0x0407,
		/// <summary>
		/// German (Austria)
		/// </summary>
		DE_AT = 0x0c07,
		/// <summary>
		/// German (Principality of Liechtenstein)
		/// </summary>
		DE_LI = 0x1407,
		/// <summary>
		/// German (Luxembourg)
		/// </summary>
		DE_LU = 0x1007,
		/// <summary>
		/// German (Switzerland)
		/// </summary>
		DE_CH = 0x0807,
		/// <summary>
		/// Greek
		/// </summary>
		EL = 0x0408,
		/// <summary>
		/// Hebrew
		/// </summary>
		HE = 0x040d,
		/// <summary>
		/// Hindi
		/// </summary>
		HI = 0x0439,
		/// <summary>
		/// Hungarian
		/// </summary>
		HU = 0x040e,
		/// <summary>
		/// Icelandic
		/// </summary>
		IS = 0x040f,
		/// <summary>
		/// Indonesian
		/// </summary>
		ID = 0x0421,
		/// <summary>
		/// Italian (Italy)
		/// </summary>
		IT_IT = 0x0410,
		/// <summary>
		/// Italian (Switzerland)
		/// </summary>
		IT_CH = 0x0810,
		/// <summary>
		/// Japanese
		/// </summary>
		JA = 0x0411,
		/// <summary>
		/// Korean
		/// </summary>
		KO = 0x0412,
		/// <summary>
		/// Latvian
		/// </summary>
		LV = 0x0426,
		/// <summary>
		/// Lithuanian
		/// </summary>
		LT = 0x0427,
		/// <summary>
		/// F.Y.R.O. Macedonia
		/// </summary>
		MK = 0x042f,
		/// <summary>
		/// Malay (Malaysia)
		/// </summary>
		MS_MY = 0x043e,
		/// <summary>
		/// Malay (Brunei Darussalam)
		/// </summary>
		MS_BN = 0x083e,
		/// <summary>
		/// Maltese
		/// </summary>
		MT = 0x043a,
		/// <summary>
		/// Marathi
		/// </summary>
		MR = 0x044e,
		/// <summary>
		/// Norwegian (Bokmål)
		/// </summary>
		NB_NO = 0x0414,
		/// <summary>
		/// Norwegian (Nynorsk)
		/// </summary>
		NN_NO = 0x0814,
		/// <summary>
		/// Polish
		/// </summary>
		PL = 0x0415,
		/// <summary>
		/// Portuguese (Portugal)
		/// </summary>
		PT_PT = 0x0816,
		/// <summary>
		/// Portuguese (Brazil)
		/// </summary>
		PT_BR = 0x0416,
		/// <summary>
		/// Raeto-Romance
		/// </summary>
		RM = 0x0417,
		/// <summary>
		/// Romanian
		/// </summary>
		RO = 0x0418,
		/// <summary>
		/// Romanian (Republic of Moldova)
		/// </summary>
		RO_MO = 0x0818,
		/// <summary>
		/// Russian
		/// </summary>
		RU = 0x0419,
		/// <summary>
		/// Russian (Republic of Moldova)
		/// </summary>
		RU_MO = 0x0819,
		/// <summary>
		/// Sanskrit
		/// </summary>
		SA = 0x044f,
		/// <summary>
		/// Serbian (Cyrillic)
		/// </summary>
		SR_SP_C = 0x0c1a,
		/// <summary>
		/// Serbian (Latin)
		/// </summary>
		SR_SP_L = 0x081a,
		/// <summary>
		/// Setsuana
		/// </summary>
		TN = 0x0432,
		/// <summary>
		/// Slovenian
		/// </summary>
		SL = 0x0424,
		/// <summary>
		/// Slovak
		/// </summary>
		SK = 0x041b,
		/// <summary>
		/// Sorbian
		/// </summary>
		SB = 0x042e,
		/// <summary>
		/// Spanish (Spain)
		/// </summary>
		ES_ES = 0x0c0a,
		/// <summary>
		/// Spanish (Argentina)
		/// </summary>
		ES_AR = 0x2c0a,
		/// <summary>
		/// Spanish (Bolivia)
		/// </summary>
		ES_BO = 0x400a,
		/// <summary>
		/// Spanish (Chile)
		/// </summary>
		ES_CL = 0x340a,
		/// <summary>
		/// Spanish (Colombia)
		/// </summary>
		ES_CO = 0x240a,
		/// <summary>
		/// Spanish (Costa Rica)
		/// </summary>
		ES_CR = 0x140a,
		/// <summary>
		/// Spanish (Dominican Republic)
		/// </summary>
		ES_DO = 0x1c0a,
		/// <summary>
		/// Spanish (Ecuador)
		/// </summary>
		ES_EC = 0x300a,
		/// <summary>
		/// Spanish (Guatemala)
		/// </summary>
		ES_GT = 0x100a,
		/// <summary>
		/// Spanish (Honduras)
		/// </summary>
		ES_HN = 0x480a,
		/// <summary>
		/// Spanish (Mexico)
		/// </summary>
		ES_MX = 0x080a,
		/// <summary>
		/// Spanish (Nicaragua)
		/// </summary>
		ES_NI = 0x4c0a,
		/// <summary>
		/// Spanish (Panama)
		/// </summary>
		ES_PA = 0x180a,
		/// <summary>
		/// Spanish (Peru)
		/// </summary>
		ES_PE = 0x280a,
		/// <summary>
		/// Spanish (Puerto Rico)
		/// </summary>
		ES_PR = 0x500a,
		/// <summary>
		/// Spanish (Paraguay)
		/// </summary>
		ES_PY = 0x3c0a,
		/// <summary>
		/// Spanish (El Salvador)
		/// </summary>
		ES_SV = 0x440a,
		/// <summary>
		/// Spanish (Uruguay)
		/// </summary>
		ES_UY = 0x380a,
		/// <summary>
		/// Spanish (Venezuela)
		/// </summary>
		ES_VE = 0x200a,
		/// <summary>
		/// Sutu
		/// </summary>
		ST = 0x0430,
		/// <summary>
		/// Swahili
		/// </summary>
		SW = 0x0441,
		/// <summary>
		/// Swedish (Sweden)
		/// </summary>
		SV_SE = 0x041d,
		/// <summary>
		/// Swedish (Finland)
		/// </summary>
		SV_FI = 0x081d,
		/// <summary>
		/// Tamil
		/// </summary>
		TA = 0x0449,
		/// <summary>
		/// Tatar
		/// </summary>
		TT = 0x0444,
		/// <summary>
		/// Thai
		/// </summary>
		TH = 0x041e,
		/// <summary>
		/// Turkish
		/// </summary>
		TR = 0x041f,
		/// <summary>
		/// Tsonga
		/// </summary>
		TS = 0x0431,
		/// <summary>
		/// Ukrainian
		/// </summary>
		UK = 0x0422,
		/// <summary>
		/// Urdu
		/// </summary>
		UR = 0x0420,
		/// <summary>
		/// Uzbek (Cyrillic)
		/// </summary>
		UZ_UZ_C = 0x0843,
		/// <summary>
		/// Uzbek (Latin)
		/// </summary>
		UZ_UZ_L = 0x0443,
		/// <summary>
		/// Vietnamese
		/// </summary>
		VI = 0x042a,
		/// <summary>
		/// Xhosa
		/// </summary>
		XH = 0x0434,
		/// <summary>
		/// Yiddish
		/// </summary>
		YI = 0x043d,
		/// <summary>
		/// Zulu
		/// </summary>
		ZU = 0x0435,
	}

	/// <summary>
	/// Normal = 0 is the default; ThirdPerson is 1.
	/// </summary>
	public enum MovementType
	{
		Normal = 0,
		ThirdPerson,
	}

	/// <summary>
	/// Delegate taking nothing and returning bool; a multicast instance hands back only the last
	/// handler's result.
	/// </summary>
	public delegate bool ColliderCenterUpdateEndCheck();
	/// <summary>
	/// Delegate that takes a frame's time step and returns a Vector3, again with only the last
	/// handler's value returned when several are attached.
	/// </summary>
	public delegate Vector3 ColliderCenterUpdate(float deltaTime);

	/// <summary>
	/// Unknown = -1 shifts the implicit numbering, so KeyboardAndMouse is 0 and the default value,
	/// XboxController is 1 and PlayStationController is 2.
	/// </summary>
	public enum DeviceType
	{
		Unknown = -1,
		KeyboardAndMouse,
		XboxController,
		PlayStationController,
	}
}
