// 运行时状态
public class GameStatus : StuffObject<GameStatus>
{
    /// <summary>
    /// Starts false; nothing in this class changes it.
    /// </summary>
    public bool developer;
}
