/*
 * Shared enums for damage, volume channels, effect profiles and cursor state.
 */
using UnityEngine;

namespace GarnoLia.ThoseWhoCrawl {
	public enum DamageType
	{
		GENERIC,
		DROWN,
		FALL
	}

	public enum eVolumeChannel {
		MAIN,
		AMBIENT,
		MUSIC,
		UI,
		COUNT
	}

	public enum eFxProfile {
		NULL = -1,
		WATER = 0,
		WEB = 1,
		CAVEIN = 2,
		ENDING = 3
	}

	public enum eEffectProfile
	{
		None,
		Pixel,
		Analog,
		NightVision,
		Pixel2,
		/// <summary>
		/// MIN and MAX alias the first and last profiles, bounding None through Pixel2.
		/// </summary>
		MIN = None,
		MAX = Pixel2
	}

	public enum CursorState {
		DISABLED,
		ENABLED,
		COMBAT
	}
}
