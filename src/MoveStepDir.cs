/// <summary>
/// Direction of one step, Up (0) or Down (1).
/// </summary>
public enum MoveStepDir
{
	Up,
	Down
}
