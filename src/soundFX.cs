/// <summary>
/// Sound effects that can be passed to SoundManager.playFX, covering button presses, race and room
/// entry cues, traffic lights, minigame results and engine sounds.
/// </summary>
public enum soundFX
{
	buttonStandard,
	buttonBack,
	buttonSpecial,
	buttonError,
	behaviourWheelEffect,
	enteringQualification,
	enteringRace,
	enteringRaceRoom,
	enteringRegulation,
	trafficLight,
	radioComunication,
	buttonMinigame,
	earnExperience,
	earnMoney,
	cameraZooming,
	completeNotificationClick,
	completeNotificationPopup,
	fans,
	fansClapping,
	carEngineBackground,
	carEngineStart,
	minigameBad,
	minigameMiss,
	minigameNice,
	minigamePerfect,
	minigameGreat,
	trafficLightFinal,
	trafficLightSingle,
	introMinigame,
	goMinigame
}
