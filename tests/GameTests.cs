/*
 * Drives the game end to end through Program, as a player would: each test gets a fresh scene from
 * Program.Build, clicks at the screen positions of slots and cards, runs frames and checks the
 * hand, the chain, the damage counter and the View text. Console output is captured, so the sound
 * lines printed by AkSoundEngine, such as "event Game_win", can be asserted. Program, Engine and
 * Input keep static state, so parallel test runs are turned off. Expected numbers come from
 * Build's levels: Slime 8 against Fire, Golem 10 against Water and Earth, Harpy 18 against Air.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private readonly StringWriter output = new();
    /// <summary>
    /// The hand as first dealt. Row names each card by its index here, so moves show up as changing
    /// digit strings.
    /// </summary>
    private List<Card> dealt;

    public GameTests()
    {
        Console.SetOut(output);
        // xUnit makes a new instance per test, so every test starts from its own build and its own
        // captured output.
        Program.Build();
    }

    private static Board Board => Program.Board;

    private static void Click(GameObject target)
    {
        var (x, y) = Program.ScreenPosition(target);
        // Runs one frame with the button pressed at the target's centre.
        Program.Run($"click {x} {y}");
    }

    // Clicks each dealt card and then the next chain slot; the last card placed starts the evaluation.
    private static void Place(params int[] handIndices)
    {
        for (int i = 0; i < handIndices.Length; i++)
        {
            Click(Board.HandCardSlots[handIndices[i]]);
            Click(Board.ChainCardSlots[i]);
        }
    }

    private static void Play(params int[] handIndices)
    {
        Place(handIndices);
        // Three frames per card, one for each event of the card's "Evaluate Card" clip.
        Program.Run($"wait {3 * handIndices.Length}");
    }

    private void Deal(int level)
    {
        // Calls ProgressLevel level + 1 times; Deal(0) gives Slime's four cards.
        for (int i = 0; i <= level; i++) Program.Levels.ProgressLevel();
        dealt = Board.HandCards.ToList();
    }

    private string Row(List<Card> cards) => string.Join(" ", cards.Select(c => c == null ? "-" : dealt.IndexOf(c).ToString()));

    /// <summary>
    /// For example, "- 1 2 3 / 0 - - - / 1100" is hand, then chain, then a 1 for each active chain
    /// slot.
    /// </summary>
    private string State() => $"{Row(Board.HandCards)} / {Row(Board.ChainCards)} / {string.Concat(Board.ChainCardSlots.Select(s => s.activeSelf ? 1 : 0))}";

    private static string[] Names(List<Card> cards) => cards.Select(c => c.GetType().Name).ToArray();

    private static readonly string[] LevelOne = { "CardSetNextCardElement", "CardMultiNextCardDamage", "TestCard", "CardPositiveRating" };

    [Fact]
    public void StartShowsTitleAndAClickDealsLevelOne()
    {
        Assert.False(Cursor.visible);
        Assert.Contains("hand: empty hand", Program.View());
        // Already printed during Build's first frame.
        Assert.Contains("state menu = yes", output.ToString());

        Click(Program.TitleScreen);

        Assert.False(Program.TitleScreen.activeSelf);
        Assert.Equal(LevelOne, Names(Board.HandCards));
        Assert.Equal(new[] { true, false, false, false }, Board.ChainCardSlots.Select(s => s.activeSelf));
        var view = Program.View();
        Assert.Contains("Slime: Slime", view);
        Assert.Contains("damage counter: 8", view);
        Assert.Contains("element display: Fire", view);
    }

    [Theory]
    [InlineData(2f)]
    [InlineData(1.1f)]
    public void ACardIsPickedUpFollowsTheMouseAndIsDroppedOnASlot(float cardSpacing)
    {
        // 1.1 is less than the 1.8-wide card collider, so neighbouring cards overlap. The spacing
        // is set before the click that deals the hand.
        typeof(Board).GetProperty(nameof(Board.CardSpacing)).SetValue(Board, cardSpacing);
        Click(Program.TitleScreen);
        var card = Board.HandCards[1];
        var (x, y) = Program.ScreenPosition(Board.HandCardSlots[1]);
        Program.Run($"move {x} {y}");
        Assert.Contains("hand: empty hand hovering", Program.View());

        Click(Board.HandCardSlots[1]);
        Program.Run("move 300 300");
        Assert.Equal((300, 300), Program.ScreenPosition(card.gameObject));
        // A click on an empty spot, around world (−7.8, 3.9), must not drop the card: the next
        // click on slot 0 still places it.
        Program.Run("click 100 800");

        Click(Board.ChainCardSlots[0]);
        Assert.Same(card, Board.ChainCards[0]);
        Assert.Same(Board.ChainCardSlots[0].transform, card.transform.parent);
        Assert.True(Board.ChainCardSlots[1].activeSelf);
        Assert.Contains("event card_place", output.ToString());
    }

    [Fact]
    public void AFullChainIsEvaluatedCardByCardOverTheNextFrames()
    {
        Click(Program.TitleScreen);
        Place(0, 1, 2, 3);
        Assert.True(Program.EvaluateChain.IsEvaluatingChain);

        Program.Run("wait 1");
        Assert.Equal("8", Program.DamageCounter.text);
        Program.Run("wait 3");
        Assert.Equal(9, Board.ChainCards[2].CurrentDamage);
        // Card 1 is Fire 2 with multi 3. It triples TestCard's 3 to 9, and because Fire is Slime's
        // only element its 2 brings 8 down to 6. Card 0's Water 1 counts for nothing.
        Assert.Equal("6", Program.DamageCounter.text);
    }

    [Fact]
    public void ACardEffectShowsOnTheChangedCard()
    {
        Click(Program.TitleScreen);
        Place(0, 2, 1, 3);

        // Card 0 turns TestCard, which Build makes Water, into Fire.
        Assert.Contains("TestCard: Fire | Effect Text | 3 | Fire art | Fire icon", Program.View());
    }

    [Fact]
    public void WinningDealsTheNextLevelAndTheLastReturnsToTheTitle()
    {
        Click(Program.TitleScreen);
        // Order "0 2 1 3" gives Fire 3 + 2 + 3 = 8, exactly Slime's target.
        Play(0, 2, 1, 3);
        Assert.Contains("event Game_win", output.ToString());
        Assert.Equal("CardShareNextCardElement", Names(Board.HandCards)[0]);
        Assert.Equal("10", Program.DamageCounter.text);

        // Golem: Water 5 + Earth 5 = 10. Harpy: Air 1 + 2 + 5 + 5 + 5 = 18, after which the title
        // returns.
        Play(2, 3, 0, 1);
        Play(3, 2, 0, 1, 4);
        Assert.True(Program.TitleScreen.activeSelf);
        Assert.Empty(Board.HandCards);

        Click(Program.TitleScreen);
        Assert.Equal(LevelOne, Names(Board.HandCards));
    }

    [Fact]
    public void LosingPutsTheChainBackInTheHandReset()
    {
        Click(Program.TitleScreen);
        // Order "1 2 3 0" leaves 5 of the 8. The cards go back to the hand in chain order, with
        // their starting damage and element.
        Play(1, 2, 3, 0);

        Assert.Contains("event Game_lose", output.ToString());
        Assert.Equal("8", Program.DamageCounter.text);
        Assert.Equal(new[] { "CardMultiNextCardDamage", "TestCard", "CardPositiveRating", "CardSetNextCardElement" }, Names(Board.HandCards));
        Assert.Equal(3, Board.HandCards[1].CurrentDamage);
        Assert.All(Board.ChainCards, Assert.Null);
        Assert.Contains("TestCard: Water | Effect Text | 3", Program.View());
    }

    [Fact]
    public void AClickOnACardDuringTheEvaluationCancelsIt()
    {
        Click(Program.TitleScreen);
        Place(0, 1, 2, 3);
        Program.Run("wait 4");

        // Picking up the second chain card mid-evaluation undoes the tripling back to 3 and
        // restores the counter.
        Click(Board.ChainCardSlots[1]);
        Assert.False(Program.EvaluateChain.IsEvaluatingChain);
        Assert.Equal("8", Program.DamageCounter.text);
        Assert.Equal(3, Board.ChainCards[2].CurrentDamage);
        Assert.Same(Program.Hand.transform, Board.ChainCards[1].transform.parent);

        // Dropping the card back fills the chain again and restarts the evaluation.
        Click(Board.ChainCardSlots[1]);
        Assert.True(Program.EvaluateChain.IsEvaluatingChain);
    }

    [Fact]
    public void EscapeQuitsAndTheProgramEnds()
    {
        Console.SetIn(new StringReader("esc\nnonsense\n"));
        // Main runs "esc" and then sees HasQuit before reading "nonsense".
        Program.Main();

        Assert.True(Application.HasQuit);
        Assert.DoesNotContain("cannot read", output.ToString());
    }

    [Fact]
    public void TheSlotLinkAnimationSwitchesItsColliderOffAndOn()
    {
        Click(Program.TitleScreen);
        Place(0, 1);
        var collider = Board.ChainCardSlots[1].GetComponent<Collider2D>();
        Assert.False(collider.enabled);
        // Off right after the placing frame and on one frame later, following the two-event Link
        // clip.
        Program.Run("wait 1");
        Assert.True(collider.enabled);
    }

    [Fact]
    public void BoardMovesShiftTheCardsAndOpenAndCloseChainSlots()
    {
        Deal(0);
        Board.MoveCard(true, 0, false, 0);
        Assert.Equal("- 1 2 3 / 0 - - - / 1100", State());
        // Dropping on the occupied chain slot 0 pushes card 0 on to slot 1. Slots stay open up to
        // one past the last card.
        Board.MoveCard(true, 1, false, 0);
        Assert.Equal("- - 2 3 / 1 0 - - / 1110", State());
        Board.MoveCard(true, 2, false, 2);
        // The chain stays packed from slot 0, so card 1, moved to slot 3, ends up in slot 2.
        Board.MoveCard(false, 0, false, 3);
        Assert.Equal("- - - 3 / 0 2 1 - / 1111", State());
        // Card 0 goes to hand slot 3, which holds card 3, so card 3 moves to the free slot 2.
        Board.MoveCard(false, 0, true, 3);
        Assert.Equal("- - 3 0 / 2 1 - - / 1110", State());
        Board.MoveCard(true, 2, true, 0);
        Board.MoveCard(false, 0, true, 0);
        Assert.Equal("2 3 - 0 / 1 - - - / 1100", State());
        Board.MoveCard(true, 0, true, 3);
        Assert.Equal("3 - 0 2 / 1 - - - / 1100", State());
    }

    // Each row is a class's effect, with its first or last in chain condition, and the damage counted for the level's elements.
    [Theory]
    [InlineData(0, "2 3 1 0", "Water 3, Fire 1, Fire 2, Water 3 / 5")] // TestCard, CardPositiveRating
    [InlineData(0, "0 2 1 3", "Water 1, Fire 3, Fire 2, Fire 3 / 0")] // CardSetNextCardElement
    [InlineData(0, "1 2 3 0", "Fire 2, Water 9, Fire 1, Water 1 / 5")] // CardMultiNextCardDamage
    [InlineData(1, "2 3 0 1", "Water 5, Earth 5, Air 4, Air 2 / 0")] // CardChangeDamageIfFirstInChain
    [InlineData(1, "0 1 2 3", "Air 4, Air 2, Water 1, Earth 1 / 8")] // CardCopyPreviousDamage
    [InlineData(1, "1 3 2 0", "Fire 2, Earth 2, Water 1, Air 4 / 7")] // CardCopyPreviousElement
    [InlineData(1, "0 3 2 1", "Air 4, Air 4, Water 1, Water 2 / 7")] // CardShareNextCardElement
    [InlineData(2, "0 1 2 3 4", "Air 3, Air 3, Air 3, Air 3, Air 3 / 3")] // CardCloneToNext
    [InlineData(2, "1 0 2 3 4", "Earth 4, Air 3, Air 3, Air 3, Air 3 / 6")] // CardNextElementConditionalDamageChange
    [InlineData(2, "2 4 3 1 0", "Water 1, Fire 5, Water 1, Water 4, Air 3 / 15")] // CardSetNextCardDamage
    [InlineData(2, "4 3 2 0 1", "Fire 2, Air 1, Air 2, Air 5, Air 5 / 5")] // CardTransferElementFromPreviousToNext
    [InlineData(2, "3 2 0 1 4", "Air 1, Air 2, Air 5, Air 5, Air 5 / 0")] // CardShareElementAndMultiNext
    public void CardEffectsChangeTheChain(int level, string order, string expected)
    {
        // Example from the first row: TestCard Water 3, PositiveRating Fire 1, Multi Fire 2, then
        // SetNextCardElement Water 1, whose damage Multi triples to 3. Only Fire counts, so 8 − 1
        // − 2 = 5.
        Deal(level);
        var handIndices = order.Split(' ').Select(int.Parse).ToArray();
        // Moves the cards straight into chain slots 0 and onward, with no clicks.
        for (int i = 0; i < handIndices.Length; i++) Board.MoveCard(true, handIndices[i], false, i);
        Program.Run($"wait {3 * handIndices.Length - 1}");

        string chain = string.Join(", ", Board.ChainCards.Select(c => $"{c.CurrentElement} {c.CurrentDamage}"));
        // Each chain card is shown as "element damage", followed by the counter's text.
        Assert.Equal(expected, $"{chain} / {Program.DamageCounter.text}");
    }
}
