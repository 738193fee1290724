/*
 * Serializable colour data for the sky gradient and the platform colour.
 */
using UnityEngine;

namespace QuaroNor
{
    [System.Serializable]
	public class ColorPack {
		public SkyBackground skyBackground;
		public Color platform;
	}

	[System.Serializable]
	public class SkyBackground {
		public Color top;
		public Color bottom;
		public SkyBackground(Color top, Color bottom){
			this.top = top;
			this.bottom = bottom;
		}
	}
}
