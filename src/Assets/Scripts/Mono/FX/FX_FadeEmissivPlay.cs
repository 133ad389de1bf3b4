namespace Assets.Scripts.Mono.FX
{
    public class FX_FadeEmissivPlay : FX_FadeEmissiv
    {
    }
}
