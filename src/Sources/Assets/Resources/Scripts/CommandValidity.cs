/*
 * Outcome of validating a game command. Valid is 0, so a default-initialized value reads as valid.
 * Each later member names one rejection reason, ending with GameIsAlreadyFinished at 19.
 */
namespace Assets.Scripts
{
    public enum CommandValidity
    {
        Valid,
        ServerShouldNotReceiveServerCommands,
        CardNotInHand,
        NotEnoughEnergyToPlayCard,
        PlayerIsNotActive,
        NotEnoughRemainingMoves,
        NoRemainingAttackAction,
        UnreachablePosition,
        UnreachableTarget,
        FuryNotUnleashable,
        ActivatedCardIsNotOnBoardOrNotActivable,
        CardCantBeActivatedRightNow,
        CantActivateFaceDownCard,
        NotAReplayGame,
        CantPerformMulliganTwice,
        CantRerollSameCardTwice,
        CantRerollCardNotInHand,
        CantSelectFuryTwice,
        CantPerformMulliganRightNow,
        GameIsAlreadyFinished,
    }
}
