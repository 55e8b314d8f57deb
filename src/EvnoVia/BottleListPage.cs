/*
 * Rebuilds the list of collected message bottles each time the page is enabled. Old rows are
 * destroyed, then one row is made for each bottle type the story data marks as collected.
 */
using System;
using UnityEngine;

namespace EvnoVia
{
    public class BottleListPage : MonoBehaviour
    {
        [Header("Internal References")]
        [SerializeField] public GameObject _bottleItemGroupNode;
        
        [Header("Prefabs")]
        [SerializeField] public GameObject _bottleItemPrefab;

        void OnEnable()
        {
            for (int i = 0; i < _bottleItemGroupNode.transform.childCount; ++i)
                Destroy(_bottleItemGroupNode.transform.GetChild(i).gameObject);

            // Rows follow the enum's declaration order, not the order in which bottles were
            // collected.
            foreach (var item in (MessageBottleType[])Enum.GetValues(typeof(MessageBottleType)))
            {
                if (StoryManager.DAO.CollectedBottles.Contains(item))
                {
                    var itemInfo = Instantiate(_bottleItemPrefab).GetComponent<BottleListItem>();
                    itemInfo.Init(item);
                    // worldPositionStays false keeps the prefab's local layout under the group;
                    // the row is then scaled to 75%.
                    itemInfo.GetComponent<RectTransform>().SetParent(_bottleItemGroupNode.GetComponent<RectTransform>(), false);
                    itemInfo.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f, 1f);
                }
            }
        }
    }
}
