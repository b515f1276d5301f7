/*
 * Sound categories as 32 integer indices in SoundTypes, with SoundTypes.Masks giving each index as
 * one bit, so several categories fit in a single int, joined with | and tested with &. Only
 * Default, Collision and Explosion have descriptive names; the rest are named after their own
 * numbers. Every mask is built from its index constant, so changing an index moves its bit with it
 * and the two lists cannot drift apart.
 */
using UnityEngine;

namespace CydaLin.Audition
{
	/// <summary>
	/// Indices run from 0 to 31, which are exactly the bit positions of an int. Default sits at
	/// index 0, yet its mask is 1 &lt;&lt; 0 = 1. A mask value of 0 and Masks.Default are therefore
	/// different values, and code checking for the Default category has to test the bit, not
	/// compare with zero. Collision is 1 and Explosion is 4, with 2 and 3 lying between them.
	/// </summary>
	public struct SoundTypes
	{
		/// <summary>
		/// 没有任何声音类型
		/// </summary>
		public const int Default = 0;
		/// <summary>
		/// 碰撞音效类型
		/// </summary>
		public const int Collision = 1;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType2 = 2;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType3 = 3;
		/// <summary>
		/// 爆炸声音类型
		/// </summary>
		public const int Explosion = 4;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType5 = 5;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType6 = 6;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType7 = 7;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType8 = 8;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType9 = 9;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType10 = 10;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType11 = 11;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType12 = 12;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType13 = 13;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType14 = 14;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType15 = 15;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType16 = 16;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType17 = 17;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType18 = 18;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType19 = 19;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType20 = 20;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType21 = 21;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType22 = 22;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType23 = 23;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType24 = 24;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType25 = 25;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType26 = 26;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType27 = 27;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType28 = 28;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType29 = 29;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType30 = 30;
		/// <summary>
		/// 预留的声音类型
		/// </summary>
		public const int SoundType31 = 31;
		/// <summary>
		/// Each mask is 1 &lt;&lt; index, evaluated at compile time. Collision gives 2 and
		/// Explosion gives 16, so Collision | Explosion is 18, and (18 &amp; Masks.Explosion) != 0
		/// holds. SoundType31 is the sign bit, so its mask is int.MinValue and negative. C# uses
		/// only the low 5 bits of an int shift count, so an index of 32 would yield 1 and collide
		/// with Default; indices must stay within 0 to 31.
		/// </summary>
		public struct Masks
		{
			/// <summary>
			/// 没有任何声音类型
			/// </summary>
			public const int Default = 1 << SoundTypes.Default;
			/// <summary>
			/// 碰撞音效类型
			/// </summary>
			public const int Collision = 1 << SoundTypes.Collision;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType2 = 1 << SoundTypes.SoundType2;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType3 = 1 << SoundTypes.SoundType3;
			/// <summary>
			/// 爆炸声音类型
			/// </summary>
			public const int Explosion = 1 << SoundTypes.Explosion;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType5 = 1 << SoundTypes.SoundType5;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType6 = 1 << SoundTypes.SoundType6;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType7 = 1 << SoundTypes.SoundType7;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType8 = 1 << SoundTypes.SoundType8;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType9 = 1 << SoundTypes.SoundType9;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType10 = 1 << SoundTypes.SoundType10;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType11 = 1 << SoundTypes.SoundType11;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType12 = 1 << SoundTypes.SoundType12;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType13 = 1 << SoundTypes.SoundType13;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType14 = 1 << SoundTypes.SoundType14;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType15 = 1 << SoundTypes.SoundType15;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType16 = 1 << SoundTypes.SoundType16;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType17 = 1 << SoundTypes.SoundType17;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType18 = 1 << SoundTypes.SoundType18;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType19 = 1 << SoundTypes.SoundType19;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType20 = 1 << SoundTypes.SoundType20;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType21 = 1 << SoundTypes.SoundType21;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType22 = 1 << SoundTypes.SoundType22;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType23 = 1 << SoundTypes.SoundType23;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType24 = 1 << SoundTypes.SoundType24;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType25 = 1 << SoundTypes.SoundType25;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType26 = 1 << SoundTypes.SoundType26;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType27 = 1 << SoundTypes.SoundType27;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType28 = 1 << SoundTypes.SoundType28;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType29 = 1 << SoundTypes.SoundType29;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType30 = 1 << SoundTypes.SoundType30;
			/// <summary>
			/// 预留的声音类型
			/// </summary>
			public const int SoundType31 = 1 << SoundTypes.SoundType31;
		}
	}
}
