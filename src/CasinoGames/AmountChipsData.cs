using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// One chip of the selector and the amount it bets.
    /// </summary>
    [Serializable]
    public class AmountChip
    {
        public Button button;
        public double amount;
    }

    /// <summary>
    /// The chip selector: clicking a chip makes its amount the one every click on the table bets.
    /// </summary>
    [Serializable]
    public class AmountChipsData
    {
        public List<AmountChip> chips = new List<AmountChip>();
        // Optional marker, moved under the selected chip.
        public Transform selectedMark;
        public double selectedAmount;

        public void Init()
        {
            for (int i = 0; i < chips.Count; i++)
            {
                AmountChip chip = chips[i];
                chip.button.onClick.AddListener(() => SelectChip(chip));
            }

            // The chip matching the preset amount starts selected, else the first one.
            AmountChip selected = chips.Find(x => x.amount == selectedAmount);
            if (selected == null && chips.Count > 0)
            {
                selected = chips[0];
            }

            if (selected != null)
            {
                SelectChip(selected);
            }
        }

        private void SelectChip(AmountChip chip)
        {
            selectedAmount = chip.amount;
            if (selectedMark != null)
            {
                selectedMark.SetParent(chip.button.transform, false);
                selectedMark.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The chip sprite used from this total on a spot upward (Spin2WinProTimer, AndarBahar);
    /// BetHandller expects the list in ascending amount order.
    /// </summary>
    [Serializable]
    public class ChipsSpriteData
    {
        public double amt;
        public Sprite spirte;
    }
}
