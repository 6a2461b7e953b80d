/*
 * Declares a private two-value enum nested in the partial AI class.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class AI : MonoBehaviour
{
	private enum RunTimes
	{
		FIRST,
		SECOND
	}
}
