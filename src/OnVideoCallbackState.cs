/// <summary>
/// Video requests share one int channel with the shop's video slots 0 and 1, so the result screen's
/// bonus video uses a number of its own.
/// </summary>
public static class OnVideoCallbackState
{
    public const int RESULT = 2;
}
