// Effects in SEList order; SoundController indexes SEList with them.
public enum SEClips {
	CLICK,
	CARD_FLIP,
	CLEAR_1,
	FAILED_1,
	NEW_WORLD_1,
	DRUM_LOOP,
	CYMBAL
}

// Music loaded from "BGM/" + name; one member per world KeyName.
public enum BGMClips {
	MAIN_BGM,
	KITCHEN,
	GARDEN,
	BEACH,
	SNOW,
	SPACE
}
