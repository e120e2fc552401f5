public class TestCard : Card
{
    protected override string SetDefaultEffectText() => "Effect Text";
}
