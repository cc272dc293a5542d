/// <summary>
/// The bank proof's encoding; its lower-case name is also the file extension and MIME subtype.
/// </summary>
public enum ImageBankType
{
    PNG,
    JPG
}
