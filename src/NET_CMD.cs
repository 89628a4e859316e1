/*
 * Network command codes with explicit values from 0 to 5.
 */
using UnityEngine;

public enum NET_CMD {
	userLogin				= 0,
	share					= 1,
	keepOnline				= 2,
	googlePay				= 3,
	aibeiPayReady			= 4,
	aibeiPayFinish			= 5,
}
