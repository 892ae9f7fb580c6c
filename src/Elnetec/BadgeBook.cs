/*
 * Drives a slide-in badge book panel that shows a trash bin meter per product type and a cell for
 * each achieved product. Open builds the cells lazily and caches them, refreshes which product
 * cells and type containers are visible, then fills in the bin counts in a deferred callback.
 * Update eases a single smooth-damped value toward 1 (open), 0 (closed) or -0.1 (fully offscreen).
 * That value sets both the panel position and how opaque the dimming overlay is. OnTabPressed
 * toggles between Open and Close, and each of them reports a screen name to AnalyticsTracker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using Elnetec.Utilities;

namespace Elnetec {
	public class BadgeBook : CustomComponent {
		public UnityEvent OnOpening;
		public UnityEvent OnClosing;
		public ScrollRect BadgeBookScrollRect;
		public RectTransform BadgeBookTrashBinCellContainer;
		public GameObject BadgeBookTrashBinCellPrefab;
		public Vector2 OnscreenOffset;
		public Image BadgeBookOverlay;
		public int TrashBinSortingOrder = 2;

		public RectTransform ProductCellContainerParent;
		public GameObject ProductCellContainerPrefab;
		public GameObject ProductCellPrefab;

		public bool OpeningIsAllowed = true;
		public float OpeningSmoothDampTime;
		/// <summary>
		/// Value 0 puts the panel at its starting offscreen position and 1 puts it at the onscreen
		/// position; -0.1 pushes it a little past offscreen.
		/// </summary>
		FloatSmoothDamp openingSmoothDamp;
		[HideInInspector] public bool IsOpen;

		/// <summary>
		/// Null means the cells are not built yet; RecreateTrashBinCells sets it to null so the
		/// next Open rebuilds them.
		/// </summary>
		List<RectTransform> trashBinCells;

		List<RectTransform> productCellContainers;
		Dictionary<ProductType, GameObject> productCellContainerPerType;
		/// <summary>
		/// Holds only configs that have a BadgeBookPrefab, keyed by config Identifier.
		/// </summary>
		Dictionary<string, GameObject> productCellPerConfig;

		public void RecreateTrashBinCells() {
			trashBinCells = null;
		}

		void CreateTrashBinCells() {
			if (trashBinCells == null) {
				BadgeBookTrashBinCellContainer.DestroyChildren();
				trashBinCells = new List<RectTransform>();

				ProductType[] versionTypes = VersionConfig.Types;
				// Cells follow the order of the TrashBinConfig prefab list, filtered to the types
				// this version contains.
				foreach (TrashBinConfig.TrashBinPrefab typePrefabPair in TrashBinConfig.Instance.Prefabs) {
					if (versionTypes.Contains(typePrefabPair.Type)) {
						RectTransform cell = GameObject.Instantiate(BadgeBookTrashBinCellPrefab, BadgeBookTrashBinCellContainer).GetComponent<RectTransform>();

						// The first child of the cell prefab is the slot that holds the bin.
						Transform trashBinParent = cell.GetChild(0);
						TrashBin bin = GameObject.Instantiate(
							TrashBinConfig.Instance.TrashBinPrefabForType(typePrefabPair.Type, true),
							trashBinParent
						).GetComponent<TrashBin>();

						// Badge book mode, outside-mask visibility and the shared sorting order
						// make the bin render as a display item inside the scroll view.
						bin.BadgeBookMode = true;
						bin.MaskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
						bin.transform.localPosition = Vector3.zero;
						bin.SetSortingOrder(TrashBinSortingOrder);
						
						trashBinCells.Add(cell);
					}
				}
			}
		}

		void UpdateProductCells() {
			ProductType[] versionTypes = VersionConfig.Types;

			// A type container stays visible only if at least one of its product cells is shown.
			foreach (ProductType productType in ProductConfig.AllTypes) {
				bool atLeastOnePrefabInType = false;
				bool versionContainsType = versionTypes.Contains(productType);

				foreach (ProductConfig.Config config in ProductConfig.Instance.GetConfigs(new ProductType[]{productType}, false).ToArray()) {
					bool show = RewardProgress.Instance.IsProductIdentifierAchieved(config.Identifier);
					
					if (versionContainsType == false) { //Even if the item is achieved, this version doesn't contain it
						show = false;
					}

					if (DebugFlags.ShowAllNewProductsInTheBadgeBook) { //For crazy deguging
						show = true;
					}
					
					// A config with no BadgeBookPrefab has no cell, because CreateProductCells only
					// adds cells for configs that have one; it is skipped.
					GameObject cell;
					if (!productCellPerConfig.TryGetValue(config.Identifier, out cell)) {
						continue;
					}
					cell.SetActive(show);

					if (show) { //Show the cell if at least one item is shown
						atLeastOnePrefabInType = true;
					}
				}

				{
				
					// The indexer requires CreateProductCells to have run, which Open guarantees
					// by calling it first.
					GameObject cellContainer = productCellContainerPerType[productType];
					
					cellContainer.SetActive(atLeastOnePrefabInType);
				}
			}
		}

		void CreateProductCells() {
			// Built only once; unlike the trash bin cells, nothing resets this cache.
			if (productCellContainers == null) {
				productCellContainers = new List<RectTransform>();

				productCellContainerPerType = new Dictionary<ProductType, GameObject>();
				productCellPerConfig = new Dictionary<string, GameObject>();
				
				foreach (ProductType productType in ProductConfig.AllTypes) {
					//Find configs for type
					ProductConfig.Config[] configs = ProductConfig.Instance.GetConfigs(new ProductType[]{productType}, false).ToArray();

					//Create product cell container
					RectTransform cellContainer = GameObject.Instantiate(ProductCellContainerPrefab).GetComponent<RectTransform>();
					cellContainer.SetParent(ProductCellContainerParent, false);
					productCellContainers.Add(cellContainer);
					productCellContainerPerType[productType] = cellContainer.gameObject;

					foreach (ProductConfig.Config config in configs) {
						if (config.BadgeBookPrefab) {
							//Create product cell
							RectTransform cell = GameObject.Instantiate(ProductCellPrefab).GetComponent<RectTransform>();
							cell.SetParent(cellContainer, false);

							GameObject productPrefab = GameObject.Instantiate(config.BadgeBookPrefab);
							productPrefab.transform.SetParent(cell.GetChild(0), false);
							productPrefab.transform.localPosition = Vector3.zero;

							//Set mask interaction and sorting layer
							foreach (SpriteRenderer renderer in productPrefab.GetComponentsInChildren<SpriteRenderer>()) {
								// Products share the bins' sorting order and mask mode, so both
								// kinds of cell render alike.
								renderer.sortingOrder = TrashBinSortingOrder;
								renderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
							}

							productCellPerConfig[config.Identifier] = cell.gameObject;
						}
					}
				}
			}
		}

		public bool FullyOffscreen;
		RectTransform rectTransform;
		Vector2 offscreenAnchoredPosition;
		Vector2 onscreenAnchoredPosition;
		Color offscreenOverlayColor;
		Color onscreenOverlayColor;

		void AdjustPositionToSmoothDamp() {
			// Unclamped, so negative values overshoot: with OnscreenOffset (0, 500), the value
			// -0.1 places the panel 50 units beyond the offscreen position.
			rectTransform.anchoredPosition = Vector2.LerpUnclamped(offscreenAnchoredPosition, onscreenAnchoredPosition, openingSmoothDamp.Value);
		}
		
		void Start() {
			//Variables
			rectTransform = GetComponent<RectTransform>();
			// The scene position at start is taken as the offscreen rest position, so the panel
			// must be placed offscreen in the scene.
			offscreenAnchoredPosition = rectTransform.anchoredPosition;
			onscreenAnchoredPosition = offscreenAnchoredPosition + OnscreenOffset;

			onscreenOverlayColor = BadgeBookOverlay.color;
			offscreenOverlayColor = onscreenOverlayColor;
			// The offscreen colour is the overlay's own colour with zero alpha, so only the
			// opacity fades.
			offscreenOverlayColor.a = 0f;
			BadgeBookOverlay.gameObject.SetActive(false);

			IsOpen = false;

			//OpeningSmoothDamp
			openingSmoothDamp = new FloatSmoothDamp(-0.1f, OpeningSmoothDampTime);
			AdjustPositionToSmoothDamp();

			//ScrollRect
			BadgeBookScrollRect.gameObject.SetActive(true);
		}
		
		void Update() {
			// Target is -0.1 when FullyOffscreen, otherwise 1 only when open and opening is
			// allowed; clearing OpeningIsAllowed therefore slides the panel shut while IsOpen
			// stays true.
			float value = openingSmoothDamp.Update(FullyOffscreen == false ? (IsOpen && OpeningIsAllowed ? 1 : 0) : -0.1f);

			AdjustPositionToSmoothDamp();

			// Color.Lerp clamps, so the negative offscreen values just give the transparent
			// colour.
			BadgeBookOverlay.color = Color.Lerp(offscreenOverlayColor, onscreenOverlayColor, value);

			// Below 0.01 the overlay is deactivated, and activeSelf is checked so SetActive is
			// only called when the state actually changes.
			if (value < 0.01f) {
				if (BadgeBookOverlay.gameObject.activeSelf) {
					BadgeBookOverlay.gameObject.SetActive(false);
				}
			} else {
				if (BadgeBookOverlay.gameObject.activeSelf == false) {
					BadgeBookOverlay.gameObject.SetActive(true);
				}
			}
		}

		public void Open() {
			CreateTrashBinCells();
			CreateProductCells();
			UpdateProductCells();

			// Bin counts, meters and flowers are refreshed in a deferred callback, after the cells
			// created above exist.
			CallNextFrame(() => {
				foreach (RectTransform trashBinCell in trashBinCells) {
					TrashBin bin = trashBinCell.GetComponentInChildren<TrashBin>();
					bin.NumberOfTrashCollected = RewardProgress.Instance.GetNumberOfTrash(bin.Type);
					bin.UpdateBadgeBookMeter(RewardProgress.Instance.TrashNeededForNewFlower);
					bin.UpdateFlowers(-1, null, null);
				}
			});

			IsOpen = true;
			if (OnOpening != null) OnOpening.Invoke();
			AnalyticsTracker.TrackScreen("BadgeBook");
		}

		public void Close() {
			IsOpen = false;
			if (OnClosing != null) OnClosing.Invoke();
			AnalyticsTracker.TrackScreen("Feeding");
		}

		public void OnTabPressed() {
			// While opening is disallowed, the tab neither opens nor closes the book.
			if (!OpeningIsAllowed) return;

			if (IsOpen) {
				Close();
			} else {
				Open();
			}
		}
	}
}
