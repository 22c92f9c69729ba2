/*
 * Shows the five resource caps (silver, food, timber, ore, stone) returned by
 * SettlementService.GetCurrentResources on ResourceUI widgets. Once a second, UpdateValues
 * compares each widget's Current with the latest cap. If they differ and the widget is not already
 * animating, it starts an ease-out TweenResourceValue from the shown value to the cap. After a
 * level load, InstantSetValues writes the caps straight into the widgets without animating.
 */
using UnityEngine;

using Belvevik.Kotr.Model;
using Resources = Belvevik.Kotr.Model.Resources;
using Belvevik.Kotr.View.Settlement.Mediators;

public class ResourceCapsNGUI : Belvevik.Shared.UI.MediatedUi
{
    private void Start()
    {
        // The first call runs at once, then every second. Unity looks the method up by its string
        // name, so renaming UpdateValues silently stops the updates.
        InvokeRepeating("UpdateValues", 0f, 1f);
    }
    
    public ResourceUI _silverResourceCap;
    public ResourceUI _foodResourceCap ;
    public ResourceUI _timberResourceCap;
    public ResourceUI _oreResourceCap;
    public ResourceUI _stoneResourceCap;

    public Vector3 _iconStartScale;

    private void InstantSetValues()
    {
        // A null result leaves every widget at its previous value.
        Resources resCap = SettlementService.GetCurrentResources();
        if (null != resCap)
        {
            _silverResourceCap.Current = resCap.ResourceCaps.Silver;
            _foodResourceCap.Current = resCap.ResourceCaps.Food;
            _timberResourceCap.Current = resCap.ResourceCaps.Timber;
            _oreResourceCap.Current = resCap.ResourceCaps.Ore;
            _stoneResourceCap.Current = resCap.ResourceCaps.Stone;
        }
    }
    
    private void OnLevelWasLoaded(int level)
    {
        InstantSetValues();
    }

    private void UpdateValues()
    {
        Resources resources = SettlementService.GetCurrentResources();
        long silverCapTarget = resources.ResourceCaps.Silver;
        long foodCapTarget = resources.ResourceCaps.Food ;
        long timberCapTarget = resources.ResourceCaps.Timber;
        long oreCapTarget = resources.ResourceCaps.Ore ;
        long stoneCapTarget = resources.ResourceCaps.Stone;

        // A widget that is still tweening is skipped this tick and checked again a second later. A
        // cap that changes mid-tween is therefore picked up once the running tween ends.
        if (!_silverResourceCap.Updating && _silverResourceCap.Current != silverCapTarget)
        {
            CountUp(_silverResourceCap.Current, silverCapTarget, _silverResourceCap);
        }
        
        if (!_foodResourceCap.Updating && _foodResourceCap.Current != foodCapTarget)
        {
            CountUp(_foodResourceCap.Current, foodCapTarget, _foodResourceCap);
        }

        if (!_timberResourceCap.Updating && _timberResourceCap.Current != timberCapTarget)
        {
            CountUp(_timberResourceCap.Current, timberCapTarget, _timberResourceCap);
        }

        if (!_oreResourceCap.Updating && _oreResourceCap.Current != oreCapTarget)
        {
            CountUp(_oreResourceCap.Current, oreCapTarget, _oreResourceCap);
        }

        if (!_stoneResourceCap.Updating && _stoneResourceCap.Current != stoneCapTarget)
        {
            CountUp(_stoneResourceCap.Current, stoneCapTarget, _stoneResourceCap);
        }
    }

    private void CountUp(long current, long target, ResourceUI resource)
    {
        // Each tween is built from the widget's own icon start scale and text start colour, so
        // different widgets keep their own look.
        TweenResourceValue tweenResource = TweenResourceValue.Begin(resource, 2f, current, target, 1f, 1.25f, 1.25f, resource.GetIconStartScale(), resource.GetTextStartColor());
        // Ease-out makes the counter move quickly at first and slow down near the target.
        tweenResource.method = UITweener.Method.EaseOut;
    }
}
