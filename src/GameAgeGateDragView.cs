/*
 * Turns pointer input on one UI object into signals: a click sends the object itself, and the
 * start, move and end of a drag send their pointer event data. A drag also marks the object so the
 * click that follows it is ignored. All listeners are removed when the view unregisters.
 */
using TabTale;
using ZenmeNia;
using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

public class GameAgeGateDragView : GameView, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Signal<GameObject> onClickSignal = new Signal<GameObject>();
    public Signal<PointerEventData> onBeginDragSignal = new Signal<PointerEventData>();
    public Signal<PointerEventData> onDragSignal = new Signal<PointerEventData>();
    public Signal<PointerEventData> onEndDragSignal = new Signal<PointerEventData>();

    public int targetAge;
    public bool enableClick = true;
    /// <summary>
    /// Set by OnBeginDrag and cleared by the next OnPointerClick, which it suppresses.
    /// </summary>
    private bool haveDraged = false;
    protected override void OnRegister()
    {
        base.OnRegister();
        
    }

    protected override void OnUnRegister()
    {
        // Listeners are removed before the base unregister, so no handler outlives the view's
        // registration.
        onClickSignal.RemoveAllListeners();
        onBeginDragSignal.RemoveAllListeners();
        onDragSignal.RemoveAllListeners();
        onEndDragSignal.RemoveAllListeners();
        base.OnUnRegister();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that follows a drag only clears the flag, so dragging is never reported as a
        // tap, even when clicks are enabled.
        if (haveDraged)
        {
            haveDraged = false;
            return;
        }

        if (!enableClick)
        {
            return;
        }

        onClickSignal.Dispatch(gameObject);

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        haveDraged = true;

        onBeginDragSignal.Dispatch(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDragSignal.Dispatch(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onEndDragSignal.Dispatch(eventData);
    }
}
