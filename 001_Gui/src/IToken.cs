/// <summary>
/// Board token with grid position, type and state flags. Its animated operations take a duration
/// and optional completion callback and return a bool. MoveTo's callback receives the token itself.
/// </summary>
public interface IToken
{
    IMiniGameBoard.TokenType Type { get; }
    int X { get; }
    int Y { get; }
    bool IsValid { get; }
    bool IsInAction { get; }
    bool Highlighted { get; set; }
    bool Selected { get; }

    Geom2d.Vector TemporalShift { get; set; }

    bool ResetTemporalShift(float time, System.Action onFinish = null);
    bool Swap(IToken token, float time, System.Action onFinish);
    bool MoveTo(int x, int y, float time, System.Action<IToken> onFinish);
    bool MoveToAndDestroy(int x, int y, float time, System.Action onFinish = null);
    bool Destroy(System.Action onFinish = null);
    bool SetSelect(bool select, System.Action onFinish = null);
    bool ChangeType(IMiniGameBoard.TokenType newType, float time, System.Action onFinish = null);
}
