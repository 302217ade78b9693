/// <summary>
/// Time log of a prisoner: its position, angles and velocity.
/// </summary>
public class PrisonerTimeLog : TransformTimeLog
{
}
