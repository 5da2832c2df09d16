using System;

/// <summary>
/// What the save file holds: the stars of every slide.
/// </summary>
[Serializable]
public class PlayerData {

	public IOslide[] slides;

	public PlayerData() {
		slides = new IOslide[1000];
		for (int i = 0; i < slides.Length; i++) {
			slides[i] = new IOslide();
		}
	}
}
