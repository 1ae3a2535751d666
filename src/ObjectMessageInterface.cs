/*
 * Receives the messages that ObjectMessenger relays from a transmitter object to the receivers
 * registered for it.
 */
using UnityEngine;

public interface ObjectMessageInterface {
	void OnObjectMessage(GameObject transmitter, int messageCode, string messageString);
}
