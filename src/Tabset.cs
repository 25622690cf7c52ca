/*
 * Implements exclusive tab selection. A tab click calls its parent Tabset, which ignores the
 * current tab, stores any other one, calls setSelected on every tab so each redraws through
 * reflesh, then raises onSelected. Start picks the first tab through initSelectTab, by default the
 * inspector-assigned selectedTab, and refreshes without raising onSelected. Only tabs active at
 * Awake are collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Tab : MonoBehaviour
{
    Tabset tabset;

    internal bool selected { get; private set; }

    public void Awake()
    {
        this.tabset = GetComponentInParent<Tabset>();
    }

    public void onClick()
    {
        this.toggle();
    }

    public void toggle()
    {
        this.tabset.selected(this);
    }

    public void setSelected(bool b)
    {
        this.selected = b;
        this.reflesh();
    }

    public abstract void reflesh();
}

public class Tabset : MonoBehaviour
{
    protected List<Tab> tabs = new List<Tab>();
    public Tab selectedTab;
    public Action<Tab> onSelected = (Tab t) => { };

    public void Awake()
    {
        this.tabs = new List<Tab>(GetComponentsInChildren<Tab>());
    }

    void Start()
    {
        this.selectedTab = initSelectTab();
        reflesh();
    }

    protected virtual Tab initSelectTab()
    {
        return selectedTab;
    }

    internal void selected(Tab tab)
    {
        if (tab != this.selectedTab)
        {
            this.selectedTab = tab;
            reflesh();
            onSelected(selectedTab);
        }
    }

    private void reflesh()
    {
        foreach (var tab in tabs)
        {
            tab.setSelected(tab == this.selectedTab);
        }
    }
}
