/*
 * Declares an empty, non-Unity class with no members or behaviour.
 */
using UnityEngine;


namespace QuaroNor{
	public class AdMobControler{

	}
}
