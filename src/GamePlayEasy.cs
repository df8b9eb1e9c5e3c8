/// <summary>
/// The easy course's gameplay script: the same play as GamePlayMedium, on the easy course's scene.
/// </summary>
public class GamePlayEasy : GamePlayMedium {
}
