/*
 * Data for the offer window. A null callback hides its button, and isSocial allows the
 * friend-invite panel in place of the right button.
 */
using System;
using System.Collections.Generic;

public class IntegrationWindowData
{
    public int id;
    public string title;
    public string description;
    public string leftButtonTitle;
    public string rightButtonTitle;
    public string imageName;
    public List<BoostDropItem> reward;
    public bool dontCloseOnSuccess;
    public bool isSocial;
    public Action leftButtonCallback;
    public Action rightButtonCallback;
    public Action closeButtonCallback;
}
