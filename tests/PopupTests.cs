/*
 * Tests PopupManager with a fresh manager GameObject for each test instance, set up through
 * SetPopupManager before any popup opens. A Listener collects every code the popups pass to
 * Notify, so each test compares the exact sequence. Covers finds the dimming Images named Cover.
 * With inactive objects included it counts the whole pool, and without them it counts only the
 * ones showing. Data.language_suffix is set before a popup opens, because the popup's sprites,
 * font and text are chosen in that language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PopupTests : EngineTest
{
    class Listener : PopupListener
    {
        public readonly List<int> codes = new List<int>();
        public void Notify(int type) { codes.Add(type); }
    }

    readonly Listener listener = new Listener();
    readonly PopupManager manager;

    public PopupTests()
    {
        manager = new GameObject("PopupManager").AddComponent<PopupManager>();
        manager.SetPopupManager();
    }

    static UnityEngine.UI.Image[] Covers(bool includeInactive)
    {
        return Object.FindObjectsOfType<UnityEngine.UI.Image>(includeInactive).Where(i => i.name == "Cover").ToArray();
    }

    [Fact]
    public void ButtonPopupsShowTheirTextButtonsAndCodesInBothLanguages()
    {
        // Each row is type, first-button sprite, and the codes for Button1 and Button2. For
        // example, type 3 gives Watch with codes 1 and 5, and closing always sends 0.
        var rows = new[] { (0, "Exit", 8, 0), (1, "Watch", 1, 2), (2, "Start", 3, 0), (3, "Watch", 1, 5), (4, "Title", 4, 7), (7, "Write", 9, 0) };
        var texts = new HashSet<string>();
        foreach (string lang in new[] { "E", "K" })
            foreach (var (type, button, code1, code2) in rows)
            {
                Data.language_suffix = lang;
                manager.OpenButtonPopup(type, listener);
                ButtonPopup popup = Object.FindObjectOfType<ButtonPopup>();
                Assert.Equal("BUTTON_" + type, popup.name);
                Assert.Equal(button + "_" + lang, popup.btn1.sprite.name);
                Assert.Equal(180, popup.btn1.rectTransform.sizeDelta.x);
                Assert.Equal("Font_" + lang, popup.text.font.name);
                // All twelve texts, across both languages and six types, must differ. HashSet.Add
                // returns false on a repeat.
                Assert.True(texts.Add(popup.text.text));
                popup.Button1(); popup.Button2(); popup.ButtonClose();
                Assert.Equal(new[] { code1, code2, 0 }, listener.codes);
                listener.codes.Clear();
                // Each popup is closed before the next opens, since a second popup does not appear
                // while one is showing.
                manager.ClosePopup();
            }
    }

    [Fact]
    public void MessagePopupsNotifyAfterTwoSecondsThenEveryTen()
    {
        Data.language_suffix = "E";
        // Each pair is a message type and the code it sends.
        foreach (var (type, code) in new[] { (5, 0), (6, 6), (8, 10), (9, 11) })
        {
            manager.OpenMessagePopup(type, 4, listener);
            // Nothing is sent by 1.9 s. The first code arrives by 2.1 s, none follows by 11.9 s,
            // and a second arrives by 12.2 s, so repeats come every ten seconds.
            Engine.Run(1.9f);
            Assert.Empty(listener.codes);
            Engine.Run(0.2f);
            Assert.Equal(new[] { code }, listener.codes);
            Engine.Run(9.8f);
            Assert.Single(listener.codes);
            Engine.Run(0.3f);
            Assert.Equal(new[] { code, code }, listener.codes);
            // Type 6 puts the count argument, 4, into its text.
            if (type == 6) Assert.Equal("You have 4 matches.", Object.FindObjectOfType<MessagePopup>().text.text);
            listener.codes.Clear();
            manager.ClosePopup();
        }
        Data.language_suffix = "K";
        manager.OpenMessagePopup(6, 3, listener);
        Assert.Equal("성냥을 3개 획득하였습니다.", Object.FindObjectOfType<MessagePopup>().text.text);
    }

    [Fact]
    public void OnePopupAtATimeOverADimmingCoverFromThePool()
    {
        // Five covers exist from setup, all of them inactive.
        Assert.Equal(5, Covers(true).Length);
        manager.OpenButtonPopup(2, listener);
        // While the button popup is open, this message popup request shows nothing.
        manager.OpenMessagePopup(9, 0, listener);
        Assert.Null(Object.FindObjectOfType<MessagePopup>());
        UnityEngine.UI.Image cover = Covers(false).Single();
        Assert.Equal(manager.transform, cover.transform.parent);
        // The active cover sits under the manager with alpha 200/255.
        Assert.Equal(200f / 255f, cover.color.a, 3);

        manager.ClosePopup();
        Assert.Null(Object.FindObjectOfType<ButtonPopup>());
        Assert.Empty(Covers(false));

        manager.OpenMessagePopup(9, 0, listener);
        Assert.NotNull(Object.FindObjectOfType<MessagePopup>());
        // The pool still holds five covers after a close and a reopen, so closing returns a cover
        // rather than destroying it.
        Assert.Equal(5, Covers(true).Length);
        manager.CloseAllPopup();
        Assert.Null(Object.FindObjectOfType<MessagePopup>());
        Assert.Empty(Covers(false));
        // With no popup left open, ClosePopup throws IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => manager.ClosePopup());
    }
}
