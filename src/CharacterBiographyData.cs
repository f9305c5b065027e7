/// <summary>
/// The biography screen's texts for one character, in English source text.
/// </summary>
public class CharacterBiographyData
{
    public string displayName;
    public string bio;
    public string ratingDesc;
    public string ratingValue;
    public string fact;
}
