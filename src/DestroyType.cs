/// <summary>
/// Shoot (0) or Fly (1), the two ways something is destroyed.
/// </summary>
public enum DestroyType
{
	Shoot,
	Fly
}
