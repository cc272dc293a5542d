/// <summary>
/// The codes of the payloads sent over the network, as each CustomNetwrokData subclass returns
/// from its CustomDataCode.
/// </summary>
public enum CustomDataCode
{
    QuetionData = 1,
    Answer = 2,
    OpponentData = 3
}
