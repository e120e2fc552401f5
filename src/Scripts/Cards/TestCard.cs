/// <summary>
/// Card with placeholder text whose effect changes nothing.
/// </summary>
public class TestCard : Card
{
    protected override string GetDefaultEffectText() => "Effect Text";
}
