/// <summary>
/// A character's three states, in the order Twirliebird's animation names follow.
/// </summary>
public enum CharacterState
{
	CharacterStateUp,
	CharacterStateDown,
	CharacterStateDeath
}
