/*
 * Relays messages from a transmitter object to the receivers registered for it. The transmitters
 * Hashtable maps each transmitter GameObject to a MessageReceiver holding its list, created on
 * first registration. OnObjectMessage forwards the code and string to each receiver in
 * registration order; a transmitter with no registrations is ignored. GetObjectMessenger finds the
 * instance through a tag and returns null when no object carries it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectMessenger : MonoBehaviour, ObjectMessageInterface {
	
	const string OBJECT_MESSENGER_TAG = "RMObjectMessengerTag";
    Hashtable transmitters = new Hashtable();
	
	public static ObjectMessenger GetObjectMessenger() {
		
		GameObject messengerObject = GameObject.FindGameObjectWithTag(OBJECT_MESSENGER_TAG);
		if (messengerObject!=null) {
			return messengerObject.GetComponent<ObjectMessenger>();
		}
		return null;
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	private void RegisterTransmitter(GameObject transmitter) {
		if (transmitters[transmitter]==null)
		{
			MessageReceiver receivers = new MessageReceiver();
			transmitters.Add(transmitter,receivers);
		}
	}
	
	public void RegisterReceiver(ObjectMessageInterface receiver, GameObject transmitter) {
		RegisterTransmitter(transmitter);
		
		MessageReceiver messageReceiver = (MessageReceiver)transmitters[transmitter];
		if (messageReceiver!=null && messageReceiver.receiverList.Contains(receiver)==false) {
			messageReceiver.Register(receiver);
		}
	}
	
	class MessageReceiver {
		public List<ObjectMessageInterface> receiverList = new List<ObjectMessageInterface>();
		
		public void Register (ObjectMessageInterface receiver) {
			if (receiverList.Contains(receiver)==false) {
				
				
				// Register builds a new list instead of appending, so a foreach in OnObjectMessage
				// already walking the old list is not disturbed when a receiver registers during
				// delivery.
				List<ObjectMessageInterface> copyList = new List<ObjectMessageInterface>();
			    foreach (ObjectMessageInterface o in receiverList) {
					copyList.Add(o);
				}
				copyList.Add (receiver);
				
				receiverList = copyList;
			}
		}
	}
	
	public void OnObjectMessage(GameObject transmitter, int messageCode = 0, string messageString = "") {
		
		MessageReceiver messageReceiver = (MessageReceiver)transmitters[transmitter];
		if (messageReceiver!=null) {
			foreach (ObjectMessageInterface receiver in messageReceiver.receiverList) {
				receiver.OnObjectMessage(transmitter, messageCode, messageString);
			}
		}
	}
}
