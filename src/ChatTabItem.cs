/*
 * Sets the tab's room type and its label text, taking the alliance label from the lexicon and
 * hard-coding the other room names.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using Client;

public class ChatTabItem : TabItem {

	public ChatRoomType type;

	public void Init(ChatRoomType chatRoomType) {
		this.type = chatRoomType;

		switch(chatRoomType) {
			case ChatRoomType.WORLD:
				infoLabel.text = "WORLD";
				break;
			case ChatRoomType.ADMIN:
				infoLabel.text = "ADMIN";
				break;
			case ChatRoomType.BETA:
				infoLabel.text = "BETA";
				break;
			case ChatRoomType.REGION:
				infoLabel.text = "REGION";
				break;
			case ChatRoomType.ALLIANCE:
				infoLabel.text = CodexLexicon.instance.GetGeneral(2).content.ToUpper();
				break;
		}

		infoLabel.Commit();
	}
}
