/*
 * Names the 32 layers as constants. Layers holds each layer index from 0 to 31 for APIs that take
 * a single layer. Layers.Masks holds the matching single-bit value for APIs that take a layer
 * mask, where several layers are combined with | and tested with &.
 */
using UnityEngine;
using CydaLin;

namespace CydaLin
{
	public struct Layers
	{
		public const int Default = 0;
		public const int TransparentFX = 1;
		public const int IgnoreRaycast = 2;
		public const int Layer3 = 3;
		public const int Water = 4;
		public const int UI = 5;
		public const int Layer6 = 6;
		public const int Layer7 = 7;
		public const int BiontBody = 8;
		public const int RobotBody = 9;
		public const int Glass = 10;
		public const int Layer11 = 11;
		public const int BiontTrigger = 12;
		public const int RobotTrigger = 13;
		public const int MultipleTrigger = 14;
		public const int Layer15 = 15;
		public const int UnattackableCollider = 16;
		public const int AirWall = 17;
		public const int CameraCollider = 18;
		public const int Ragdoll = 19;
		public const int Layer20 = 20;
		public const int Layer21 = 21;
		public const int Layer22 = 22;
		public const int Layer23 = 23;
		public const int UIWithoutFocusFlag = 24;
		public const int Layer25 = 25;
		public const int Layer26 = 26;
		public const int Layer27 = 27;
		public const int Layer28 = 28;
		public const int Wreckage = 29;
		public const int BiontSmoothCollider = 30;
		public const int ClothCollider = 31;

		/// <summary>
		/// Each mask is a literal shift, not derived from the index above, so renumbering a layer
		/// means editing both lists. For example, BiontBody 8 gives 1 &lt;&lt; 8 = 256, and
		/// BiontBody | RobotBody = 768.
		/// </summary>
		public struct Masks
		{
			public const int Default = 1 << 0;
			public const int TransparentFX = 1 << 1;
			public const int IgnoreRaycast = 1 << 2;
			public const int Layer3 = 1 << 3;
			public const int Water = 1 << 4;
			public const int UI = 1 << 5;
			public const int Layer6 = 1 << 6;
			public const int Layer7 = 1 << 7;
			public const int BiontBody = 1 << 8;
			public const int RobotBody = 1 << 9;
			public const int Glass = 1 << 10;
			public const int Layer11 = 1 << 11;
			public const int BiontTrigger = 1 << 12;
			public const int RobotTrigger = 1 << 13;
			public const int MultipleTrigger = 1 << 14;
			public const int Layer15 = 1 << 15;
			public const int UnattackableCollider = 1 << 16;
			public const int AirWall = 1 << 17;
			public const int CameraCollider = 1 << 18;
			public const int Ragdoll = 1 << 19;
			public const int Layer20 = 1 << 20;
			public const int Layer21 = 1 << 21;
			public const int Layer22 = 1 << 22;
			public const int Layer23 = 1 << 23;
			public const int UIWithoutFocusFlag = 1 << 24;
			public const int Layer25 = 1 << 25;
			public const int Layer26 = 1 << 26;
			public const int Layer27 = 1 << 27;
			public const int Layer28 = 1 << 28;
			public const int Wreckage = 1 << 29;
			public const int BiontSmoothCollider = 1 << 30;
			/// <summary>
			/// 1 &lt;&lt; 31 sets the sign bit, so this mask equals int.MinValue and is negative;
			/// test membership with (mask &amp; bit) != 0, not &gt; 0.
			/// </summary>
			public const int ClothCollider = 1 << 31;
		}
	}
}
