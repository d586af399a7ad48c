/*
 * An immutable result from applying a preset: how many saved pawn assignments could not be
 * restored.
 */
namespace EnhancedGravshipLaunch;

public readonly struct GravshipLaunchPresetApplyResult
{
    public GravshipLaunchPresetApplyResult(int missingPawnCount)
    {
        MissingPawnCount = missingPawnCount;
    }

    public int MissingPawnCount { get; }
}
