/*
 * Error categories: connection, receipt verification, cancellation or unknown.
 */
using UnityEngine;

public enum PMLastErrorType
{
	Connection,
	ReceiptVerification,
	Cancelled,
	Unknown
}
