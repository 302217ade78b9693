/// <summary>
/// Chapter 3 door using the base selection and scene loading unchanged.
/// </summary>
public class LevelDoor_S3 : LevelDoor
{
    protected override void InitVariable()
    {
        base.InitVariable();
        _chapterNum = 3;
    }
}
