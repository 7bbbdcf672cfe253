/*
 * Declares a two-value toggle mode, two numbered index sets that pair each primary entry with an
 * alternate at the next value, and an interface that hands a control and a point to a receiver.
 */
namespace FloatingToolbar
{
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Toggle mode.
  /// </summary>
  public enum ToggleMode
  {
    /// <summary>
    /// Standard is 0, so a ToggleMode field left at its default reads as Standard.
    /// </summary>
    Standard = 0,
    Alternate = 1,
  }

  /// <summary>
  /// Slot index.
  /// </summary>
  public enum SlotIndex
  {
    /// <summary>
    /// Slot N has value 2×(N−1) and its Alt has the next odd value, so Slot3 is 4 and Slot3Alt is
    /// 5. Slot19, at 36, is the last member and has no Alt.
    /// </summary>
    Slot1 = 0,
    Slot1Alt = 1,
    Slot2 = 2,
    Slot2Alt = 3,
    Slot3 = 4,
    Slot3Alt = 5,
    Slot4 = 6,
    Slot4Alt = 7,
    Slot5 = 8,
    Slot5Alt = 9,
    Slot6 = 10,
    Slot6Alt = 11,
    Slot7 = 12,
    Slot7Alt = 13,
    Slot8 = 14,
    Slot8Alt = 15,
    Slot9 = 16,
    Slot9Alt = 17,
    Slot10 = 18,
    Slot10Alt = 19,
    Slot11 = 20,
    Slot11Alt = 21,
    Slot12 = 22,
    Slot12Alt = 23,
    Slot13 = 24,
    Slot13Alt = 25,
    Slot14 = 26,
    Slot14Alt = 27,
    Slot15 = 28,
    Slot15Alt = 29,
    Slot16 = 30,
    Slot16Alt = 31,
    Slot17 = 32,
    Slot17Alt = 33,
    Slot18 = 34,
    Slot18Alt = 35,
    Slot19 = 36,
  }

  /// <summary>
  /// Receives pointer positions for a control.
  /// </summary>
  internal interface IPointerTarget
  {
    void HandlePointer(Control control, Point point);
  }

  /// <summary>
  /// Grid slot.
  /// </summary>
  public enum GridSlot
  {
    /// <summary>
    /// These values follow the same even/odd pairing as SlotIndex, from Entry1 at 0 to Entry6Alt at
    /// 11. Value 8 is named ArrowDirection.
    /// </summary>
    Entry1 = 0,
    Entry1Alt = 1,
    Entry2 = 2,
    Entry2Alt = 3,
    Entry3 = 4,
    Entry3Alt = 5,
    Entry4 = 6,
    Entry4Alt = 7,
    ArrowDirection = 8,
    Entry5Alt = 9,
    Entry6 = 10,
    Entry6Alt = 11,
  }
}
