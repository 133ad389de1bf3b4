using System;
using System.Collections.Generic;
using Assets.Scripts.Mono.AssetsLoading;
using UnityEngine;
using UnityEngine.UI;
using DH = Assets.Scripts.DataHolders;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// The full card shown in the 2D menus and in the in-match UI
    /// </summary>
    public class GraphicCard2d : Card2d
    {
        private static Dictionary<CardType, Material> _foilLayoutMaterials;

        [SerializeField]
        private Image _layoutImage;

        private Material _regularLayoutMaterial;

        public static void LoadMaterials()
        {
            _foilLayoutMaterials = new Dictionary<CardType, Material>();
            foreach (CardType cardType in Enum.GetValues(typeof(CardType)))
            {
                Material material = AssetLoadingUtilities.LoadCard2DLayoutFoilMaterial(cardType);
                if (material != null)
                {
                    _foilLayoutMaterials[cardType] = material;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (_layoutImage != null)
            {
                _regularLayoutMaterial = _layoutImage.material;
            }
        }

        protected override void Initialize(DH.CardHolder cardInfo, bool isFoil)
        {
            base.Initialize(cardInfo, isFoil);

            if (_layoutImage != null && cardInfo != null)
            {
                Material foilMaterial = null;
                if (isFoil && _foilLayoutMaterials != null)
                {
                    _foilLayoutMaterials.TryGetValue(cardInfo.Type, out foilMaterial);
                }
                _layoutImage.material = foilMaterial != null ? foilMaterial : _regularLayoutMaterial;
            }
        }
    }
}
