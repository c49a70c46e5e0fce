using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Andar Bahar result: the open card, the cards dealt to each side and the result number.
    /// </summary>
    public class CardScroller : MonoBehaviour
    {
        public static CardScroller instance;

        public AndarBaharScrollData _scrollData;
        public AndarBaharCardDistributionData _cardDistributionData;

        [SerializeField]
        private CardSpriteData _cardSpriteData;
        [SerializeField]
        private float _cardDealTime = 0.2f;
        [SerializeField]
        private float _resultShowTime = 1.5f;

        private IEnumerator _animationRoutine;

        private void Awake()
        {
            instance = this;
        }

        public CardSpriteData GetCardSpriteData()
        {
            return _cardSpriteData;
        }

        public void ShowAnimation(ResultData resultData, Action<ResultData> callBack)
        {
            if (_animationRoutine != null)
            {
                StopCoroutine(_animationRoutine);
            }
            _animationRoutine = WaitAndShowCards(resultData, callBack);
            StartCoroutine(_animationRoutine);
        }

        /// <summary>
        /// Deals the cards one side after the other, as the dealer does, then shows the result
        /// number and calls back after a short hold.
        /// </summary>
        IEnumerator WaitAndShowCards(ResultData resultData, Action<ResultData> callBack)
        {
            _cardDistributionData.ClearAndarBaharContainter();
            _cardDistributionData.ToggleCharacter(true);
            _cardDistributionData.ShowOpenCard(resultData.openCard, resultData.openCardSprite);

            int andarCount = resultData.andarCard != null ? resultData.andarCard.Count : 0;
            int baharCount = resultData.baharCard != null ? resultData.baharCard.Count : 0;
            for (int i = 0; i < Mathf.Max(andarCount, baharCount); i++)
            {
                if (i < andarCount)
                {
                    _cardDistributionData.AddCard(_cardDistributionData.andarContainer, resultData.andarCard[i], GetSprite(resultData.andarCardSprites, i));
                    yield return new WaitForSeconds(_cardDealTime);
                }
                if (i < baharCount)
                {
                    _cardDistributionData.AddCard(_cardDistributionData.baharContainer, resultData.baharCard[i], GetSprite(resultData.baharCardSprites, i));
                    yield return new WaitForSeconds(_cardDealTime);
                }
            }

            _scrollData.ShowAndarBaharResNumber(int.Parse(resultData.number));
            yield return new WaitForSeconds(_resultShowTime);
            _animationRoutine = null;
            callBack?.Invoke(resultData);
        }

        private static Sprite GetSprite(List<Sprite> sprites, int index)
        {
            return sprites != null && index < sprites.Count ? sprites[index] : null;
        }
    }

    /// <summary>
    /// The number strip above the table.
    /// </summary>
    [Serializable]
    public class AndarBaharScrollData
    {
        public Text resultNumberText;

        /// <summary>
        /// 0 means no number yet and clears the strip.
        /// </summary>
        public void ShowAndarBaharResNumber(int number)
        {
            resultNumberText.text = number > 0 ? number.ToString() : "";
        }
    }

    /// <summary>
    /// Where the dealt cards go: one container per side, the open card and the dealer character.
    /// cardPrefab carries an Image for the card sprite and a Text for its name.
    /// </summary>
    [Serializable]
    public class AndarBaharCardDistributionData
    {
        public Transform andarContainer;
        public Transform baharContainer;
        public GameObject cardPrefab;
        public Image openCardImage;
        public Text openCardText;
        public GameObject character;

        public void ClearAndarBaharContainter()
        {
            CommonUtility.DeleteAllChild(andarContainer);
            CommonUtility.DeleteAllChild(baharContainer);
            ShowOpenCard("", null);
        }

        public void ToggleCharacter(bool isShow)
        {
            CommonUtility.SetActiveStatus(character, isShow);
        }

        public void ShowOpenCard(string card, Sprite sprite)
        {
            if (openCardImage != null)
            {
                openCardImage.sprite = sprite;
            }
            if (openCardText != null)
            {
                openCardText.text = card;
            }
        }

        public void AddCard(Transform container, string card, Sprite sprite)
        {
            GameObject cardObject = UnityEngine.Object.Instantiate(cardPrefab, container);
            cardObject.name = card;
            cardObject.SetActive(true);
            Image image = cardObject.GetComponent<Image>();
            if (image != null && sprite != null)
            {
                image.sprite = sprite;
            }
            Text text = cardObject.GetComponentInChildren<Text>(true);
            if (text != null)
            {
                text.text = card;
            }
        }
    }

    /// <summary>
    /// Card sprites, found by name (the card names the server deals).
    /// </summary>
    [Serializable]
    public class CardSpriteData
    {
        public List<Sprite> cardSprites = new List<Sprite>();

        public Sprite GetSprite(string card)
        {
            for (int i = 0; i < cardSprites.Count; i++)
            {
                if (cardSprites[i] != null && cardSprites[i].name == card)
                {
                    return cardSprites[i];
                }
            }
            return null;
        }
    }
}
