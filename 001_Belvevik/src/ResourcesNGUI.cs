/*
 * Shows premium currency, silver, food, timber, ore and stone, plus a localized vault percentage.
 * Start schedules UpdateValues to run every second. After the settlement or worldmap scene loads,
 * OnLevelWasLoaded only sets _needsFirstSet; the next tick then writes every value directly
 * through InstantSetValues. Other ticks start an ease-out tween for each widget whose shown value
 * differs from the service value and that is not already tweening. Both paths need
 * KotrContext.Instance.Model; when it is null they log an error and change nothing.
 */
using UnityEngine;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Resources = Belvevik.Kotr.Model.Resources;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Shared.Utility.Locale;

public class ResourcesNGUI : Belvevik.Shared.UI.MediatedUi
{
    [SerializeField]
    private ResourceUI _premiumCurrencyResource;
    [SerializeField]
    private ResourceUI _silverResource;
    [SerializeField]
    private ResourceUI _foodResource;
    [SerializeField]
    private ResourceUI _timberResource;
    [SerializeField]
    private ResourceUI _oreResource;
    [SerializeField]
    private ResourceUI _stoneResource;
    [SerializeField]
    private UILabel _vault;

    [SerializeField]
    private Vector3 _iconStartScale;

    /// <summary>
    /// While true, each tick tries an instant set instead of tweening. It stays true until a tick
    /// finds the model present.
    /// </summary>
    private bool _needsFirstSet;
    
    private void InstantSetValues()
    {
        if (null != KotrContext.Instance.Model)
        {
            Resources resource = SettlementService.GetCurrentResources();

            _premiumCurrencyResource.Current = resource.PremiumCurrency;
            _silverResource.Current = resource.Silver;
            _foodResource.Current = resource.Food;
            _timberResource.Current = resource.Timber;
            _oreResource.Current = resource.Ore;
            _stoneResource.Current = resource.Stone;
            // VaultPct is multiplied by 100 for display, so 0.25 is formatted as 25 by the
            // localized vault_display pattern.
            _vault.text = string.Format(L10NUtils.Localize("vault_display"), KotrContext.Instance.Model.StaticModel.Config.VaultPct * 100f);
            _needsFirstSet = false;
        }
        else
        {
            Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, "InstantSetValues::KotrContext.Instance.Model is null");
        }
    }

    private void Start()
    {
        try
        {
            // Any existing repeat is cancelled before scheduling, so only one UpdateValues
            // schedule runs on this component. An exception from the check is logged and
            // scheduling still happens.
            if ( IsInvoking( "UpdateValues" ) )
            {
                CancelInvoke( "UpdateValues" );
            }
        }
        catch( System.Exception e )
        {
            Belvevik.Lumberjack.Logger.LogUi( Belvevik.Lumberjack.LogLevel.ERROR, string.Format( "Exception occurred from UpdateValues (msg: {0})", e.Message ) );
        }
        InvokeRepeating("UpdateValues", 0f, 1f);
    }

    private void OnLevelWasLoaded(int level)
    {
        string level_name = Application.loadedLevelName;
        // Other scenes leave the flag alone, so their values animate from whatever the widgets
        // last showed.
        if (level_name.Equals("settlement") || level_name.Equals("worldmap"))
        {
            _needsFirstSet = true;
        }
    }

    private void UpdateValues()
    {
        if (_needsFirstSet)
        {
            InstantSetValues();
            // Returning skips the tween pass for this tick; the widgets already hold the exact
            // values, so the next tick finds nothing to animate unless the values changed.
            return;
        }
        if (null != KotrContext.Instance.Model)
        {
            Resources resources = SettlementService.GetCurrentResources();
            long premiumCurrencyTarget = resources.PremiumCurrency;
            long silverTarget = resources.Silver;
            long foodTarget = resources.Food;
            long timberTarget = resources.Timber;
            long oreTarget = resources.Ore;
            long stoneTarget = resources.Stone;

            // The same rule applies to each resource: a widget that is mid-tween is left alone
            // until a later tick, and a matching value starts nothing.
            if (!_premiumCurrencyResource.Updating && _premiumCurrencyResource.Current != premiumCurrencyTarget)
            {
                CountUp(_premiumCurrencyResource.Current, premiumCurrencyTarget, _premiumCurrencyResource);
            }

            if (!_silverResource.Updating && _silverResource.Current != silverTarget)
            {
                CountUp(_silverResource.Current, silverTarget, _silverResource);
            }

            if (!_foodResource.Updating && _foodResource.Current != foodTarget)
            {
                CountUp(_foodResource.Current, foodTarget, _foodResource);
            }

            if (!_timberResource.Updating && _timberResource.Current != timberTarget)
            {
                CountUp(_timberResource.Current, timberTarget, _timberResource);
            }

            if (!_oreResource.Updating && _oreResource.Current != oreTarget)
            {
                CountUp(_oreResource.Current, oreTarget, _oreResource);
            }

            if (!_stoneResource.Updating && _stoneResource.Current != stoneTarget)
            {
                CountUp(_stoneResource.Current, stoneTarget, _stoneResource);
            }
            // The vault text is rewritten on every tick, even when no resource changed.
            _vault.text = string.Format(L10NUtils.Localize("vault_display"), KotrContext.Instance.Model.StaticModel.Config.VaultPct * 100f);
        }
        else
        {
            Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, "UpdateValues::KotrContext.Instance.Model is null");
        }
    }

    private void CountUp(long current, long target, ResourceUI resource)
    {
        TweenResourceValue tweenResource = TweenResourceValue.Begin(resource, 2f, current, target, 1f, 1.25f, 1.25f, resource.GetIconStartScale(), resource.GetTextStartColor());
        tweenResource.method = UITweener.Method.EaseOut;
    }
}
