using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Manages the booster slots and serialises purchases and refunds: only one currency coroutine runs
/// at a time, and requests made meanwhile wait in FIFO queues.
/// </summary>
public class SelectBoost : MonoBehaviour
{
    public GameObject activatedItems; // children of SelectedBoosters-GameObject
    public ArrayList items;

    public TextMeshProUGUI descriptionText; // Desc. of curr boost

    // Queue transaction function
    public bool isWorking;
    /// <summary>
    /// Id lists kept alongside the queues so the same item is never queued twice.
    /// </summary>
    public ArrayList in_itemIds;
    public ArrayList out_itemIds;
    public List<BoosterItem> inqueue;
    public List<_SelectedBoost> outqueue;

    void Start()
    {
        items = new ArrayList();
        descriptionText.text = string.Empty;
        // One slot per child of activatedItems; the slot's image is the child's first child, so
        // every child needs one with an Image.
        foreach (Transform child in activatedItems.transform)
        {
            _SelectedBoost tmp = new _SelectedBoost();
            tmp.AddStandardImage(child.GetChild(0).GetComponent<Image>());
            items.Add(tmp);
        }
        in_itemIds = new ArrayList();
        out_itemIds = new ArrayList();
        inqueue = new List<BoosterItem>();
        outqueue = new List<_SelectedBoost>();
    }

    // Removes everything withaout pays
    // Used when loading new scene // CALLED By Inventory!
    public void ClearSelected()
    {
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Frees slots without a refund and without touching isWorking.
                RemoveBoostWithoutPayback(i);
            }
            // Queued refunds point at the slots just freed, so they are dropped too.
            outqueue.Clear();
            out_itemIds.Clear();
            descriptionText.text = string.Empty;
        }
    }

    
    // START TRANSACTIONS

    // PAYMENTS
    public void AddBoost(BoosterItem item)
    {
        BoosterItem tmpitem = null;
        // If we are currently in a transaction (transaction => is true)
        // We add this item to the queue while waiting for
        if (isWorking)
        {
            // Requests arriving during a transaction are queued once by id and handled when the
            // current one ends.
            if (!in_itemIds.Contains(item.id) && item != null)
            {
                inqueue.Add(item);
                in_itemIds.Add(item.id);
            }
            return;
        }

        // If not,: we take the first object in the queue queue (if there is one) and the current item to buy
        // To the queue and sort in a FI-FO order
        if (inqueue.Count > 0)
        {
            if (item != null)
            {
                if (!in_itemIds.Contains(item.id))
                {
                    inqueue.Add(item);
                    in_itemIds.Add(item.id);
                }
            }
            // Queued items go first; the new item joins the back so the order stays first-in,
            // first-out.
            tmpitem = inqueue[0];
            inqueue.RemoveAt(0);
            in_itemIds.Remove(tmpitem.id);
        }
        else
        {
            tmpitem = item;
        }


        // Reached with null when called from the wait coroutine and nothing is queued.
        if (tmpitem == null)
        {
            return;
        }

        // Now we find an empty slot, return if no such is found
        foreach (_SelectedBoost b in items)
        {
            if (!b.isOccupied)
            {
                // Set working = true; it is set = false when the payment finishes since no transaction can start until now
                isWorking = true;
                int price = tmpitem.getPrice();
                int diamonds = PlayerDataManager.instance.GetDiamondCurrency();
                if ( price <= diamonds)
                {
                    // Pay & Wait for the transaction to finnish
                    // Meaning all before items in the buying process is processed and if there is none (previous transactions)
                    // the transaction can process the buying of this item
                    PlayerDataManager.instance.StartCoroutine(PlayerDataManager.instance.PayCurrency(tmpitem.getPrice(), this));
                    // Waits for isWorking to clear, then pulls the next queued purchase.
                    StartCoroutine(_InWaitForTransactionToFinish(b));

                    b.AddItem(tmpitem);
                    tmpitem.SetIsUsed(true);
                    descriptionText.text = tmpitem.description; // Write description // Update right panel description text
                }
                else if (!UI.instance.notEnoughtCurrencyLock)
                {
                    // The not-enough-currency coroutine is given this instance; the queue stays
                    // blocked until isWorking is cleared again. It runs on the UI, so hiding the
                    // booster panel does not stop it.
                    UI.instance.StartCoroutine(UI.instance.notEnoughCurrency(this));
                    StartCoroutine(_InWaitForTransactionToFinish(b));
                }
                // Only the first free slot is used; with every slot full the item is dropped.
                break;
            }
        }
    }

    // RETRUN PAYMENTS
    public void RemoveBoost(int i)
    {
        if (i < 0 || i >= items.Count)
        {
            // -1 means take the next queued refund; any other out-of-range index is logged and
            // ignored.
            if (i == -1)
            {
                _SelectedBoost tmp = outqueue[0];
                outqueue.Remove(tmp);
                out_itemIds.Remove(tmp.item.id);
                int k = 0;
                bool found = false;
                foreach (_SelectedBoost c in items)
                {
                    if (c.item != null && tmp.item.id.Equals(c.item.id))
                    {
                        i = k;
                        found = true;
                        break;
                    }
                    k++;
                }
                // The queued item is no longer in any slot, so it is released without a refund and
                // the next queued item is tried.
                if (!found)
                {
                    tmp.img.enabled = false;
                    tmp.isOccupied = false;
                    descriptionText.text = string.Empty;
                    tmp.item.SetIsUsed(false);
                    if (outqueue.Count > 0)
                    {
                        RemoveBoost(-1);
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                Debug.LogError("Error RemoveBoost: ArrayOutOfIndex i = " + i);
                return;
            }
        }

        _SelectedBoost slot = items[i] as _SelectedBoost;
        _SelectedBoost refundSlot = null;
	    if (isWorking)
	    {
            if (slot.item != null && !out_itemIds.Contains(slot.item.id))
            {
                outqueue.Add(slot);
                out_itemIds.Add(slot.item.id);
            }
            return;
	    }
        if (outqueue.Count > 0)
        {
            if (slot.item != null && !out_itemIds.Contains(slot.item.id))
            {
                outqueue.Add(slot);
                out_itemIds.Add(slot.item.id);
            }
            refundSlot = outqueue[0];
            outqueue.RemoveAt(0);
            out_itemIds.Remove(refundSlot.item.id);
        }
        else
        {
            refundSlot = slot;
        }
	    if (refundSlot != null)
		{
            if (refundSlot.item == null)
            {
                return;
            }
            // Set before the refund starts so removals during the animation are queued.
            isWorking = true;
            PlayerDataManager.instance.StartCoroutine(PlayerDataManager.instance.RestoreCurrency(refundSlot.item.getPrice(), this));
            StartCoroutine(_OutWaitForTransactionToFinish(refundSlot)); // Wait for this outstanding transacion (payin) to finnish

            refundSlot.img.enabled = false;
            refundSlot.isOccupied = false;
            descriptionText.text = string.Empty;
            refundSlot.item.SetIsUsed(false);
            // Clearing the item makes a repeat removal of the same slot return early.
            refundSlot.item = null;
        }
    }

    // REMOVE WITHOUT TRANSACTION (for loading screen)
    public void RemoveBoostWithoutPayback(int i)
    {
        _SelectedBoost b = items[i] as _SelectedBoost;
        if (b != null)
        {
            if (b.item == null)
            {
                return;
            }
            b.img.enabled = false;
            b.isOccupied = false;
            b.item.SetIsUsed(false);
            b.item = null;
        }
    }

    // COROUTINE FOR THE QUEUE:

    // IN -- Pay for items
    public IEnumerator _InWaitForTransactionToFinish(_SelectedBoost b)
    {
        while (isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        if (inqueue.Count > 0)
        {
            AddBoost(null); // adds next item in queue
        }
        yield return null;
    }

    // OUT -- Return payment when remving from inventory
    public IEnumerator _OutWaitForTransactionToFinish(_SelectedBoost b)
    {
        while (isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        if (outqueue.Count > 0)
        {
            RemoveBoost(-1); // remove next tiem in queue
        }
        yield return null;
    }
}

// Class used to store the Boost items in inventory
public class _SelectedBoost
{
    public bool isOccupied;
    public BoosterItem item;
    public Image img;
    public Image orgImg;

    /// <summary>
    /// Creates a slot already marked occupied, with no image.
    /// </summary>
    public _SelectedBoost(BoosterItem _item)
    {
        item = _item;
        isOccupied = true;
        img = null;
    }

    public _SelectedBoost()
    {
        isOccupied = false;
        item = null;
        img = null; //will be added in constructor with adding slots
    }

    public void AddItem(BoosterItem _item)
    {
        item = _item;
        isOccupied = true;
		// Uses img before the null check below, so img must be set by AddStandardImage first.
		img.sprite = _item.img.sprite;
		img.gameObject.transform.localScale = _item.img.gameObject.transform.localScale;
		if (img != null)
        {
            img.enabled = true;
        }
    }

    /// <summary>
    /// Puts back the sprite of the starting image, which is the same object as img.
    /// </summary>
    public void RemoveItem()
    {
        if (item != null)
        {
            item.SetIsUsed(false);
        }
        item = null;
        isOccupied = false;
        img.sprite = Object.Instantiate(orgImg).sprite;
    }

    public void AddStandardImage(Image _img)
    {
        img = _img;
        orgImg = _img;
    }
}
