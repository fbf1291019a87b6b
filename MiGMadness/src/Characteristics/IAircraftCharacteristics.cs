/*
 * Describes an aircraft's tuning: gun heat and cooldown rates per second, its gun sound cue, its
 * vehicle and control model, and adjustable modifiers for speed, rotation, extra revs and turn
 * rate. Implementations are disposable.
 */
using System;

using MiGMadness.Characteristics;
using MiGMadness.ControlModels;
using MiGMadness.ContentTypes;

namespace MiGMadness.Characteristics
{
  public interface IAircraftCharacteristics : IDisposable
  {
    float GunHeatRatePerSec { get; }
    float GunCooldownRatePerSec { get; }

    SoundCues GunSoundCue { get; set; }
    PlayerVehicle PlayerVehicle { get; set; }
    IControlModel ControlModel { get; set; }

    float ModifierSpeed { get; set; }
    float ModifierRotation { get; set; }
    float ModifierExtraRevs { get; set; }
    float ModifierTurnRate { get; set; }
  }
}
