namespace Assets.Scripts.Mono.FX
{
    public class FX_FadeEmissivDiscard : FX_FadeEmissiv
    {
    }
}
