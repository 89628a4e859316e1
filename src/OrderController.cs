/*
 * Shows a row of order buttons for a city and lets the player drill into sub-orders. Each level's
 * button set is pushed on _orderStack so that BackOrder can return one level. A click parses the
 * order id from the clicked button's name. If the city has sub-orders for that order, they replace
 * the buttons; otherwise the order goes to the parent DominationController.
 */
using System.Collections;
using UnityEngine;
using Game.Data;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using Game;

public class OrderController : MonoBehaviour
{
    Vector2 OriginalPosition;
    public Vector2 ShowPosition = new Vector2(0, -142);

    City _city;

    /// <summary>
    /// Holds one GameOrder[] per level; the top entry is the level currently shown.
    /// </summary>
    Stack _orderStack;

    const string ORDER_PREFIX = "order"; // 政令ID按钮

    GameObject[] _orderButtons;

    void Awake()
    {
        _orderStack = new Stack();
    }

    void Start()
    {
        OriginalPosition = transform.localPosition;
    }

    public void EnterOrder()
    {
        GameObject go = EventSystem.current.currentSelectedGameObject;
        // Button names are ORDER_PREFIX followed by the id, as set in _updateButtons, so "order12"
        // parses to 12.
        short orderId = short.Parse(go.name.Substring(ORDER_PREFIX.Length));
        GameOrder order = GameData.GetOrderById(orderId);
        GameOrder[] subOrders = order.GetSubOrdersByCity(_city);

        if (subOrders.Length > 0)
        {
            _updateButtons(subOrders);
        }
        else
        {
            GetComponentInParent<DominationController>().StartOrder(order);
        }
    }

    /// <summary>
    /// Returns true when there is nothing to go back to: the panel is inactive, or the top level is
    /// already shown. Example: a stack of [top, sub] pops sub, then pops top and redraws it, and
    /// _updateButtons pushes top back, leaving [top] and returning false. From [top], the stack
    /// empties and the method returns true.
    /// </summary>
    public bool BackOrder()
    {
        if (!gameObject.activeSelf)
        {
            return true;
        }

        if (_orderStack.Count > 0)
        {
            _orderStack.Pop();
        }

        if (_orderStack.Count > 0)
        {
            _updateButtons((GameOrder[])_orderStack.Pop());
            return false;
        }

        return true;
    }

    void _updateButtons(GameOrder[] orders)
    {
        for (int i = 0; _orderButtons != null && i < _orderButtons.Length; i++)
        {
            DestroyObject(_orderButtons[i]);
        }

        _orderButtons = new GameObject[orders.Length];
        for (int i = 0; i < orders.Length; i++)
        {
            // Buttons are laid out 140 units apart starting at x = -280, so five buttons span -280
            // to 280.
            GameObject go = AlleriaUnity.Instantiate<GameObject>("Main/btnOrder", transform, new Vector2(-280 + 140 * i, 80), true);
            go.GetComponent<Image>().sprite = AlleriaUnity.Load<Sprite>("Main/Order/order" + orders[i].Id);
            go.transform.Find("Text").GetComponent<Text>().text = orders[i].Name;
            go.name = ORDER_PREFIX + orders[i].Id;
            go.GetComponent<Button>().onClick.AddListener(EnterOrder);
            _orderButtons[i] = go;
        }

        // The panel slides in only if it was hidden; redrawing an open panel just swaps the
        // buttons.
        if (!gameObject.activeSelf)
        {
            GameUI.MoveIn(gameObject, OriginalPosition, Vector2.up);
        }

        _orderStack.Push(orders);
    }

    public void UpdateHelp(string msg = null, Action click = null)
    {
        string help = string.Format(GameData.GetText(10316), GameData.GetGamePlay().CommandCount);
        if (!string.IsNullOrEmpty(msg))
        {
            help = msg;
        }
        Transform t = transform.Find("ImageHelp/TextHelp");
        t.GetComponent<Text>().text = help;
        t.GetComponent<Text>().SetTextNewLine();
        _backCall = click;
    }

    /// <summary>
    /// Set by UpdateHelp and run by OnClickBack; while it is null, the back click does nothing.
    /// </summary>
    Action _backCall;
    public void OnClickBack()
    {
        if (_backCall != null)
        {
            _backCall();
        }
    }

    public void Show(City city)
    {
        _city = city;
        DisableButtons(true);

        // Clearing the stack makes the top-level orders the base level that BackOrder stops at.
        _orderStack.Clear();
        _updateButtons(GameData.GetTopOrders());
    }

    public void Hide()
    {
        GameUI.MoveOut(this.gameObject, Vector2.down, true);
    }

    /// <summary>
    /// The method name is inverted: the default false makes buttons non-interactable, and true
    /// re-enables them.
    /// </summary>
    public void DisableButtons(bool enable = false)
    {
        for (int i = 0; _orderButtons != null && i < _orderButtons.Length; i++)
        {
            _orderButtons[i].GetComponent<Button>().interactable = enable;
        }
    }
}
