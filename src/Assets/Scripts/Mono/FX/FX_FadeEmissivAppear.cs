namespace Assets.Scripts.Mono.FX
{
    public class FX_FadeEmissivAppear : FX_FadeEmissiv
    {
    }
}
