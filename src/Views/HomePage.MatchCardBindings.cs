/*
 * Binds one match card's elements to a MatchEvent item and pushes that item's property values into
 * them. Connect stores each element under its connection id. SetDataRoot picks the item, fed
 * either by DataContextChanged or by list phasing through ProcessBindings, and Update_ then reads
 * every property and routes each one into a setter on a fixed element. A phase bitmask decides
 * which property groups run: a full update (NOT_PHASED) or phase 0 refreshes everything, while a
 * DATA_CHANGED pass refreshes only the groups that include that bit, such as colors, visibility,
 * the watch chip, clock, badge and logos. Boolean flags become Visibility through a converter
 * looked up by key, first in the root element's resources and then in the application's. A nested
 * tracker, held strongly here and holding this object weakly, owns listeners that are released
 * whenever the data root changes or tracking stops.
 */
namespace BelveDex.Win.Views;

public sealed partial class HomePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
{
	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2511")]
	[global::System.Diagnostics.DebuggerNonUserCode]
	private partial class HomePage_obj52_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, HomePage.IHomePage_Bindings
	{
		/// <summary>
		/// The MatchEvent whose values are pushed into the card. Only a non-null argument to
		/// SetDataRoot replaces it, so a null data context leaves the previous item in place.
		/// </summary>
		private global::BelveDex.Win.Models.MatchEvent dataRoot;

		/// <summary>
		/// Set after a full Update or after a phase-0 pass of ProcessBindings. Initialize skips its
		/// update while this is true, and StopTracking clears it so the next Initialize refreshes
		/// everything.
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Bit 31 alone (0x80000000), used as the phase for full updates. Every phase mask below
		/// includes it, so a full update passes every group check.
		/// </summary>
		private const int NOT_PHASED = global::System.Int32.MinValue;

		/// <summary>
		/// Bit 30 (0x40000000). A phase carrying only this bit passes just the checks that include
		/// it. That refreshes the changeable groups and skips fixed ones such as the series text,
		/// team labels, initials and sport chip.
		/// </summary>
		private const int DATA_CHANGED = 1 << 30;

		/// <summary>
		/// Resources of the converter lookup root, fetched on the first LookupConverter call and
		/// reused by every later call.
		/// </summary>
		private global::Microsoft.UI.Xaml.ResourceDictionary localResources;
		/// <summary>
		/// Held weakly so the card does not keep the root element alive. It is set to null once
		/// localResources has been filled, and is not read again after that.
		/// </summary>
		private global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;

		// Event tracking.
		private bool removedDataContextHandler = false;

		// Binding tracking fields.
		private global::System.WeakReference obj52 = null;
		/// <summary>
		/// Element references filled by Connect, one for each connection id from 53 to 79. Each
		/// Update_ helper writes into one fixed field, and several elements receive more than one
		/// property; for example, obj57 takes background, border and visibility.
		/// </summary>
		private global::Microsoft.UI.Xaml.Controls.Border obj53;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj54;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj55;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj56;
		private global::Microsoft.UI.Xaml.Controls.Border obj57;
		private global::Microsoft.UI.Xaml.Controls.Border obj58;
		private global::Microsoft.UI.Xaml.Controls.Border obj59;
		private HandButton obj60;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj61;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj62;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj63;
		private global::BelveDex.Win.Views.ChipGlyphView obj64;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj65;
		private global::BelveDex.Win.Views.SportGlyphView obj66;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj67;
		private global::Microsoft.UI.Xaml.Controls.Border obj68;
		private global::Microsoft.UI.Xaml.Controls.Border obj69;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj70;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj71;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj72;
		private global::Microsoft.UI.Xaml.Controls.Image obj73;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj74;
		private global::Microsoft.UI.Xaml.Controls.Image obj75;
		private global::BelveDex.Win.Views.ChipGlyphView obj76;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj77;
		private global::BelveDex.Win.Views.ChipGlyphView obj78;
		private global::Microsoft.UI.Xaml.Controls.TextBlock obj79;

		/// <summary>
		/// Owns the listeners for the current item. Update_ refreshes them with each new item, and
		/// Recycle, StopTracking and SetDataRoot release them.
		/// </summary>
		private HomePage_obj52_BindingsTracking bindingsTracking;

		public HomePage_obj52_Bindings()
		{
			// The tracker receives this object but keeps only a weak reference to it, and reports
			// null once it has been collected.
			this.bindingsTracking = new HomePage_obj52_BindingsTracking(this);
		}

		/// <summary>
		/// Called for each named element as the card is built. Stores each target under its id
		/// after casting with WinRT's As, and ignores ids outside 52 to 79.
		/// </summary>
		public void Connect(int connectionId, object target)
		{
			switch(connectionId)
			{
				case 52:
				{
					// The card root is the only element held weakly. Every later use reads Target
					// and checks it before setting anything; the DataContextChanged removal uses a
					// type pattern, which also fails on a null target.
					this.obj52 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::BelveDex.Win.Views.WatchCardBorder>(target));
				}
				break;
				case 53:
				{
					this.obj53 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
				}
				break;
				case 54:
				{
					this.obj54 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 55:
				{
					this.obj55 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 56:
				{
					this.obj56 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 57:
				{
					this.obj57 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
				}
				break;
				case 58:
				{
					this.obj58 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
				}
				break;
				case 59:
				{
					this.obj59 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
				}
				break;
				case 60:
				{
					// HandButton is named without a namespace, so it resolves from the enclosing
					// BelveDex.Win.Views namespace. It receives the request visibility and, like
					// the card root, gets the item as its Tag.
					this.obj60 = global::WinRT.CastExtensions.As<HandButton>(target);
				}
				break;
				case 61:
				{
					this.obj61 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 62:
				{
					this.obj62 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 63:
				{
					this.obj63 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 64:
				{
					this.obj64 = global::WinRT.CastExtensions.As<global::BelveDex.Win.Views.ChipGlyphView>(target);
				}
				break;
				case 65:
				{
					this.obj65 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 66:
				{
					this.obj66 = global::WinRT.CastExtensions.As<global::BelveDex.Win.Views.SportGlyphView>(target);
				}
				break;
				case 67:
				{
					this.obj67 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 68:
				{
					this.obj68 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
				}
				break;
				case 69:
				{
					this.obj69 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
				}
				break;
				case 70:
				{
					this.obj70 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 71:
				{
					this.obj71 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 72:
				{
					this.obj72 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 73:
				{
					this.obj73 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
				}
				break;
				case 74:
				{
					this.obj74 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 75:
				{
					this.obj75 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
				}
				break;
				case 76:
				{
					this.obj76 = global::WinRT.CastExtensions.As<global::BelveDex.Win.Views.ChipGlyphView>(target);
				}
				break;
				case 77:
				{
					this.obj77 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
				case 78:
				{
					this.obj78 = global::WinRT.CastExtensions.As<global::BelveDex.Win.Views.ChipGlyphView>(target);
				}
				break;
				case 79:
				{
					this.obj79 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
				}
				break;
			}

		}

		[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2511")]
		[global::System.Diagnostics.DebuggerNonUserCode]
		public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
		{
			// Returns null for every id, so the caller gets no nested connector from this object.
			global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
			return returnValue;
		}

		// DataContextChanged.
		public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
		{
			// A null new context is ignored for updates. SetDataRoot still releases listeners and
			// returns false, so the elements keep showing the previous item's values.
			if(SetDataRoot(args.NewValue))
			{
				Update();
			}
		}

		// IDataTemplateComponent

		public bool ProcessBinding(uint phase)
		{
			throw new global::System.NotImplementedException();
		}

		/// <summary>
		/// Entry point for list container phasing. It forwards the item, index and phase, then
		/// returns the next phase requested. That is always -1 here, so no further phase callback
		/// is asked for.
		/// </summary>
		public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
		{
			int nextPhase = -1;
			ProcessBindings(args.Item, args.ItemIndex, (int)(args.Phase), out nextPhase);
			return nextPhase;
		}

		public void ResetTemplate()
		{
			// Resetting the template only drops listeners. dataRoot and the element values stay
			// until the next phase-0 pass replaces them.
			Recycle();
		}

		/// <summary>
		/// Execute the processing for a specific phase
		/// </summary>

		public void ProcessBindings(global::System.Object item, int itemIndex, int phase, out int nextPhase)
		{
			nextPhase = -1;
			// Phase 0 is where a container receives its new item. Later phases only run Update_
			// with their own phase bit.
			if(phase == 0)
			{
				nextPhase = -1;
				this.SetDataRoot(item);
				// After the first phase-0 pass the card no longer reacts to DataContextChanged,
				// and items arrive through this method instead. The flag limits the removal to a
				// single attempt.
				if(!removedDataContextHandler)
				{
					removedDataContextHandler = true;
					// If the weak card reference has no target, the removal is skipped, but the
					// flag above has already been set.
					if(this.obj52.Target is global::BelveDex.Win.Views.WatchCardBorder element_DataContextChanged)
					{
						element_DataContextChanged.DataContextChanged -= DataContextChangedHandler;
					}
				}
				// Phase 0 runs every setter in Update_, so the card counts as fully updated and
				// Initialize will not repeat the work.
				initialized = true;
			}

			// Phase p becomes the bit 1 << p. Phase 0 gives 1, which passes every group check.
			// Phase 2 gives 4, which passes none, so that pass only refreshes listeners for the
			// item.
			Update_(global::WinRT.CastExtensions.As<global::BelveDex.Win.Models.MatchEvent>(item), 1 << (int)phase);
		}

		/// <summary>
		/// Recycles any bindings being tracked
		/// </summary>
		public void Recycle()
		{
			// Only listeners are released here. Unlike StopTracking, initialized keeps its current
			// value.
			this.bindingsTracking.ReleaseAllListeners();

		}

		// Update all bindings
		public void Initialize()
		{
			// Runs a full update only when neither Update nor a phase-0 pass has run since
			// construction or since the last StopTracking.
			if(!initialized)
			{
				Update();
			}
		}
		public void Update()
		{
			// NOT_PHASED makes every setter run, including those skipped by DATA_CHANGED passes.
			// With a null dataRoot, only the two Tag setters run, and both write null.
			this.Update_(this.dataRoot, NOT_PHASED);
			initialized = true;
		}

		public void StopTracking()
		{
			this.bindingsTracking.ReleaseAllListeners();

			// Clearing the flag lets a later Initialize rebuild all values from dataRoot.
			initialized = false;
		}
		public void DisconnectUnloadedObject(int connectionId)
		{
			// Every call throws; no connection id is handled for disconnection on unload.
			throw new global::System.ArgumentException("No unloadable elements to disconnect.");
		}

		public bool SetDataRoot(object newDataRoot)
		{
			// Listeners are released before the null check. Even a rejected null argument
			// therefore leaves the old item without listeners until the next Update_.
			this.bindingsTracking.ReleaseAllListeners();

			if(newDataRoot != null)
			{
				// The argument is cast to MatchEvent with WinRT's As. The true return tells
				// callers that a refresh should follow.
				this.dataRoot = global::WinRT.CastExtensions.As<global::BelveDex.Win.Models.MatchEvent>(newDataRoot);
				return true;
			}
			return false;
		}

		public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
		{
			// Stores the element whose resources LookupConverter searches first. This must be
			// called before the first LookupConverter call, since that call reads this reference.
			this.converterLookupRoot = new global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
		}

		public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
		{
			// The root's dictionary is read once and cached, so later lookups go straight to
			// localResources.
			if(this.localResources == null)
			{
				converterLookupRoot.TryGetTarget(out global::Microsoft.UI.Xaml.FrameworkElement root);
				localResources = root.Resources;
				converterLookupRoot = null;
			}
			// Keys in the root's resources win over the application's, so a local BoolToVis entry
			// hides an application-wide one. Whichever entry is found is cast to IValueConverter.
			return (global::Microsoft.UI.Xaml.Data.IValueConverter)(localResources.ContainsKey(key) ? localResources[key] : global::Microsoft.UI.Xaml.Application.Current.Resources[key]);
		}

		/// <summary>
		/// Refreshes listeners for obj first. If obj is set, it then pushes each property into its
		/// element through groups gated by phase. The Tag setters at the end run even when obj is
		/// null.
		/// </summary>
		private void Update_(global::BelveDex.Win.Models.MatchEvent obj, int phase)
		{
			this.bindingsTracking.UpdateChildListeners_(obj);
			if(obj != null)
			{
				// The mask is 0x80000000 | 0x40000000 | 1 = 0xC0000001. A full update
				// (0x80000000), a DATA_CHANGED pass (0x40000000) and phase 0 (1) all pass it;
				// phase 1 (2) ANDs to zero and is skipped.
				if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
				{
					// Each Update_ helper repeats its group's phase check inside, so the gate
					// holds whether the group check or the helper is reached first.
					Update_CanWatch(obj.CanWatch, phase);
					Update_CardBackground(obj.CardBackground, phase);
					Update_CardBorder(obj.CardBorder, phase);
					Update_CardAccent(obj.CardAccent, phase);
				}
				// The mask 0x80000001 leaves out DATA_CHANGED. A DATA_CHANGED pass (0x40000000)
				// therefore ANDs to zero, and the series, chain and place text plus the sport chip
				// keep their values.
				if((phase & (NOT_PHASED | (1 << 0))) != 0)
				{
					Update_Series(obj.Series, phase);
					Update_ChainText(obj.ChainText, phase);
					Update_PlaceText(obj.PlaceText, phase);
					Update_SportChipBackground(obj.SportChipBackground, phase);
					Update_SportChipBorder(obj.SportChipBorder, phase);
					Update_HasSport(obj.HasSport, phase);
				}
				if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
				{
					Update_WatchChipBackground(obj.WatchChipBackground, phase);
					Update_WatchChipBorder(obj.WatchChipBorder, phase);
					Update_WatchChipVisible(obj.WatchChipVisible, phase);
					Update_HasChannel(obj.HasChannel, phase);
					Update_RequestVisible(obj.RequestVisible, phase);
					Update_RequestLabel(obj.RequestLabel, phase);
					Update_RequestCount(obj.RequestCount, phase);
					Update_RequestCountVisible(obj.RequestCountVisible, phase);
					Update_ChannelName(obj.ChannelName, phase);
					Update_WatchGlyph(obj.WatchGlyph, phase);
					Update_WatchGlyphColor(obj.WatchGlyphColor, phase);
					Update_WatchText(obj.WatchText, phase);
					Update_WatchChipForeground(obj.WatchChipForeground, phase);
				}
				if((phase & (NOT_PHASED | (1 << 0))) != 0)
				{
					Update_Sport(obj.Sport, phase);
					Update_SportGlyphColor(obj.SportGlyphColor, phase);
					Update_SportChip(obj.SportChip, phase);
					Update_SportChipForeground(obj.SportChipForeground, phase);
				}
				if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
				{
					Update_BadgeBackground(obj.BadgeBackground, phase);
					Update_BadgeBorder(obj.BadgeBorder, phase);
					Update_ClockBackground(obj.ClockBackground, phase);
					Update_ClockBorder(obj.ClockBorder, phase);
					Update_ClockVisible(obj.ClockVisible, phase);
				}
				if((phase & (NOT_PHASED | (1 << 0))) != 0)
				{
					Update_HomeLabel(obj.HomeLabel, phase);
					Update_AwayLabel(obj.AwayLabel, phase);
					Update_AwayInitials(obj.AwayInitials, phase);
				}
				if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
				{
					Update_AwayBitmap(obj.AwayBitmap, phase);
					Update_HasAwayLogo(obj.HasAwayLogo, phase);
				}
				if((phase & (NOT_PHASED | (1 << 0))) != 0)
				{
					Update_HomeInitials(obj.HomeInitials, phase);
				}
				if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
				{
					Update_HomeBitmap(obj.HomeBitmap, phase);
					Update_HasHomeLogo(obj.HasHomeLogo, phase);
					Update_ClockGlyphColor(obj.ClockGlyphColor, phase);
					Update_ClockText(obj.ClockText, phase);
					Update_ClockForeground(obj.ClockForeground, phase);
					Update_BadgeGlyph(obj.BadgeGlyph, phase);
					Update_BadgeGlyphColor(obj.BadgeGlyphColor, phase);
					Update_BadgeText(obj.BadgeText, phase);
					Update_BadgeForeground(obj.BadgeForeground, phase);
				}
			}
			// The item itself goes into Tag on the card root and on the HandButton, on full and
			// phase-0 updates. When obj is null both Tags become null, while every other property
			// keeps its last value.
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				if(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder != null)
				{
					global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder, obj, null);
				}
				// obj60 is passed without a null check, so this relies on Connect having run for
				// id 60.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj60, obj, null);
			}
		}
		/// <summary>
		/// Passes the flag straight to the card root's CanWatch property. Nothing is written if the
		/// weak card reference has no target.
		/// </summary>
		private void Update_CanWatch(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				if(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder != null)
				{
					global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_WatchCardBorder_CanWatch(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder, (bool)obj);
				}
			}
		}
		/// <summary>
		/// Like the other card-root helpers, this writes nothing once the weak reference has lost
		/// its target, and it reads Target again for the call itself.
		/// </summary>
		private void Update_CardBackground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				if(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder != null)
				{
					global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Panel_Background(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
				}
			}
		}
		private void Update_CardBorder(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				if(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder != null)
				{
					global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Grid_BorderBrush(this.obj52.Target as global::BelveDex.Win.Views.WatchCardBorder, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
				}
			}
		}
		private void Update_CardAccent(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// obj53 has no other property bound, so the card accent brush is its only value
				// from the item.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(this.obj53, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_Series(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj54, (string)obj, null);
			}
		}
		private void Update_ChainText(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj55, (string)obj, null);
			}
		}
		private void Update_PlaceText(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj56, (string)obj, null);
			}
		}
		private void Update_SportChipBackground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(this.obj57, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_SportChipBorder(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_BorderBrush(this.obj57, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_HasSport(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				// HasSport sets the sport chip's visibility through the converter stored under
				// BoolToVis. The boxed result is cast to Visibility, so that converter must return
				// that type.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj57, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_WatchChipBackground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(this.obj58, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_WatchChipBorder(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_BorderBrush(this.obj58, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_WatchChipVisible(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// obj58 also takes background and border from the two helpers above; only this
				// helper shows or hides it.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj58, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_HasChannel(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj59, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_RequestVisible(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj60, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_RequestLabel(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj61, (string)obj, null);
			}
		}
		private void Update_RequestCount(global::System.Int32 obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// The count is formatted with Int32.ToString under the current culture, so 3
				// becomes the text 3; no converter is involved.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj62, obj.ToString(), null);
			}
		}
		private void Update_RequestCountVisible(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// The TextBlock that shows the count is hidden only by RequestCountVisible. A
				// count of 0 is still shown whenever that flag is true, because the two values are
				// set independently.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj62, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_ChannelName(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj63, (string)obj, null);
			}
		}
		private void Update_WatchGlyph(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// ChipGlyphView receives the glyph kind as a string and its color through a
				// separate setter; obj64 takes both from the watch fields.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_ChipGlyphView_Kind(this.obj64, (string)obj, null);
			}
		}
		private void Update_WatchGlyphColor(global::Windows.UI.Color obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_ChipGlyphView_GlyphColor(this.obj64, (global::Windows.UI.Color)obj);
			}
		}
		private void Update_WatchText(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj65, (string)obj, null);
			}
		}
		private void Update_WatchChipForeground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj65, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_Sport(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				// Sport and its glyph color go to the SportGlyphView. Both sit in groups without
				// DATA_CHANGED, so they change only on full or phase-0 updates.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_SportGlyphView_Sport(this.obj66, (string)obj, null);
			}
		}
		private void Update_SportGlyphColor(global::Windows.UI.Color obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_SportGlyphView_GlyphColor(this.obj66, (global::Windows.UI.Color)obj);
			}
		}
		private void Update_SportChip(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj67, (string)obj, null);
			}
		}
		private void Update_SportChipForeground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj67, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_BadgeBackground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(this.obj68, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_BadgeBorder(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_BorderBrush(this.obj68, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_ClockBackground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(this.obj69, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_ClockBorder(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_BorderBrush(this.obj69, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_ClockVisible(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj69, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_HomeLabel(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj70, (string)obj, null);
			}
		}
		private void Update_AwayLabel(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj71, (string)obj, null);
			}
		}
		private void Update_AwayInitials(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj72, (string)obj, null);
			}
		}
		private void Update_AwayBitmap(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// The BitmapImage is passed as an ImageSource. obj73 also gets its visibility from
				// HasAwayLogo, so the image source and whether the image is shown are set
				// separately.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj73, (global::Microsoft.UI.Xaml.Media.ImageSource)obj, null);
			}
		}
		private void Update_HasAwayLogo(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj73, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_HomeInitials(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj74, (string)obj, null);
			}
		}
		private void Update_HomeBitmap(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj75, (global::Microsoft.UI.Xaml.Media.ImageSource)obj, null);
			}
		}
		private void Update_HasHomeLogo(global::System.Boolean obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj75, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("BoolToVis").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
			}
		}
		private void Update_ClockGlyphColor(global::Windows.UI.Color obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				// obj76 receives only a glyph color here and no kind, unlike obj64 and obj78.
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_ChipGlyphView_GlyphColor(this.obj76, (global::Windows.UI.Color)obj);
			}
		}
		private void Update_ClockText(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj77, (string)obj, null);
			}
		}
		private void Update_ClockForeground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj77, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}
		private void Update_BadgeGlyph(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_ChipGlyphView_Kind(this.obj78, (string)obj, null);
			}
		}
		private void Update_BadgeGlyphColor(global::Windows.UI.Color obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_BelveDex_Win_Views_ChipGlyphView_GlyphColor(this.obj78, (global::Windows.UI.Color)obj);
			}
		}
		private void Update_BadgeText(global::System.String obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj79, (string)obj, null);
			}
		}
		private void Update_BadgeForeground(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
		{
			if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
			{
				global::BelveDex.Win.Views.HomePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj79, (global::Microsoft.UI.Xaml.Media.SolidColorBrush)obj, null);
			}
		}

		[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2511")]
		[global::System.Diagnostics.DebuggerNonUserCode]
		private partial class HomePage_obj52_BindingsTracking
		{
			/// <summary>
			/// Held weakly so the tracker never keeps the bindings object alive.
			/// TryGetBindingObject clears this reference and releases listeners once the target is
			/// gone.
			/// </summary>
			private global::System.WeakReference<HomePage.HomePage_obj52_Bindings> weakRefToBindingObj;

			public HomePage_obj52_BindingsTracking(HomePage.HomePage_obj52_Bindings obj)
			{
				this.weakRefToBindingObj = new global::System.WeakReference<HomePage.HomePage_obj52_Bindings>(obj);
			}

			/// <summary>
			/// Get the data binding object, returns null if the object was GC'd
			/// </summary>
			public HomePage.HomePage_obj52_Bindings TryGetBindingObject()
			{
				HomePage.HomePage_obj52_Bindings bindingObj = null;
				// After the first failed lookup this reference is null, so later calls return null
				// at once and do not release listeners again.
				if(weakRefToBindingObj != null)
				{
					weakRefToBindingObj.TryGetTarget(out bindingObj);
					if(bindingObj == null)
					{
						// The target binding object was collected, stop tracking
						weakRefToBindingObj = null;
						this.ReleaseAllListeners();
					}
				}
				return bindingObj;
			}

			public void ReleaseAllListeners()
			{
				// Release is the same child-listener update that Update_ runs first, given null in
				// place of an item.
				UpdateChildListeners_(null);
			}
		}
	}
}
