/*
 * Shows queued messages as newline-joined guiText. Each message schedules removal of the oldest
 * one after its timeout, so removal follows the timers rather than which message started each
 * timer.
 */
using UnityEngine;
using System.Collections;

public class MessageDisplayer : MonoBehaviour {
	ArrayList messages = new ArrayList();
	
	public void DisplayMessage(string message, float timeout) {
		messages.Add(message);
		UpdateDisplay();
		Invoke("DeleteOldestMessage", timeout);
	}
	
	void DeleteOldestMessage() {
		if(messages.Count > 0) {
			messages.RemoveAt(0);
			UpdateDisplay();
		}
	}
	
	void UpdateDisplay() {
		string displayedText = string.Empty;
		foreach(string message in messages) {
			displayedText += (message + "\n");
		}
		guiText.text = displayedText;
	}
}
