/*
 * Lays out attacked-district items in a grid of up to five per row. Each item is initialized as an
 * active attacked-district item sized by _sizeType.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;
using UnityEngine;

public class AttackedDistrictsWidget : DistrictWidgetsGrid
{
    private const int MAX_PER_LINE = 5;

    protected override void Setup()
    {
        _grid.maxPerLine = MAX_PER_LINE;
        // Row height is the item's pixel size for _sizeType plus 4 pixels of spacing.
        _grid.cellHeight = SingleAttackedDistrictGridItem.SizeTypeToPixelSize(_sizeType) + 4f;
        ForceRefresh();
    }

    private SingleDistrictGridItem.Variant GetVariant(ResourceTypes resourceType)
    {
        // The resource type is ignored, and every item gets ACTIVE.
        return SingleDistrictGridItem.Variant.ACTIVE;
    }

    protected override void SetupItem(SingleDistrictGridItem item, ResourceTypes resourceType, int order)
    {
        base.SetupItem(item, resourceType, order);
        ((SingleAttackedDistrictGridItem)item).Init(resourceType, GetVariant(resourceType), _sizeType);
        ForceRefresh();
    }
}
