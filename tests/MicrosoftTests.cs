/*
 * Tests cover DataParser converting rich text between HTML and a XAML FlowDocument, and the
 * ESDataObject, ESDataDictionary and ESDataList data model. The parser tests build a node tree
 * from one markup and compare the exact string written in the other, including escaping and the
 * null results for bad input. The data-model tests check accepted value types, typed and Try
 * getters, change notifications, merging and lookup by key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FenleRo.Rin.ContentBrowserDataModel;
using Microsoft.Research.Rin.Authoring.Utility;
using Xunit;

public class MicrosoftTests
{
    /// <summary>
    /// The exact root element the XAML writer emits, namespaces included; it is used for the
    /// expected output of one test and the input of the next.
    /// </summary>
    const string FlowDocumentStart = "<FlowDocument PagePadding=\"5,0,5,0\" AllowDrop=\"True\" NumberSubstitution.CultureSource=\"User\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">";

    [Fact]
    public void HtmlConvertsToXaml()
    {
        // The escaped & inside the href must stay escaped in the NavigateUri.
        INode root = DataParser.LoadChildFromHtmlNode("<div><p>Hi <b>bold</b>, <i>it</i>, <a href=\"http://x.org/?a=1&amp;b=2\">link</a></p></div>");

        Assert.IsType<RootNode>(root);
        // Spacing inside the Run tags, including doubled spaces, is part of the expected string,
        // so any change to the writer's formatting fails here. A link becomes a Hyperlink
        // targeting _blank.
        Assert.Equal(FlowDocumentStart + "<Paragraph xml:space=\"preserve\">Hi "
            + "<Run  FontWeight= \"Bold\" xml:space=\"preserve\">bold</Run>, "
            + "<Run FontStyle= \"Italic\"  xml:space=\"preserve\">it</Run>, "
            + "<Hyperlink NavigateUri=\"http://x.org/?a=1&amp;b=2\" TargetName=\"_blank\" xml:space=\"preserve\">link</Hyperlink>"
            + "</Paragraph></FlowDocument>", root.ToXamlString());
    }

    [Fact]
    public void XamlConvertsToHtml()
    {
        INode root = DataParser.LoadChildFromXamlNode(FlowDocumentStart
            + "<Paragraph>a <Run FontWeight=\"Bold\" FontStyle=\"Italic\">b</Run><Run FontWeight=\"Normal\" FontStyle=\"Normal\">n</Run>"
            + "<Hyperlink NavigateUri=\"u\" TargetName=\"t\">c</Hyperlink></Paragraph></FlowDocument>");

        // Bold with italic in one Run becomes nested <i><b> tags; a Run with Normal weight and
        // style gives bare text; TargetName becomes target.
        Assert.Equal("<div><p>a <i><b>b</b></i>n<a href=\"u\" target=\"t\">c</a></p></div>", root.ToHtmlString());
    }

    [Fact]
    public void NestedBoldItalicBecomeOneRunOnlyWhenAlone()
    {
        // A <b> holding only an <i> collapses into one Run with both properties. It is written
        // back as <i><b>, but once <b> also holds its own text the nesting is kept.
        var run = Assert.IsType<Run>(DataParser.LoadChildFromHtmlNode("<b><i>y</i></b>"));

        Assert.Equal("Bold", run.FontWeight);
        Assert.Equal("Italic", run.FontStyle);
        Assert.Equal("<i><b>y</b></i>", run.ToHtmlString());
        Assert.Equal("<b>x<i>y</i></b>", DataParser.LoadChildFromHtmlNode("<b>x<i>y</i></b>").ToHtmlString());
    }

    [Fact]
    public void TextIsEscapedBothWays()
    {
        INode p = DataParser.LoadChildFromHtmlNode("<p>1 &lt; 2 &amp; 3</p>");

        // Entities are decoded on reading and escaped again on writing, in both XAML and HTML.
        Assert.Equal("<Paragraph xml:space=\"preserve\">1 &lt; 2 &amp; 3</Paragraph>", p.ToXamlString());
        Assert.Equal("<p>1 &lt; 2 &amp; 3</p>", p.ToHtmlString());
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("<p>unclosed")]
    [InlineData("plain text")]
    public void MalformedOrEmptyInputGivesNull(string input)
    {
        // Each case gives null from both parsers rather than an exception; plain text without a
        // root element counts as malformed.
        Assert.Null(DataParser.LoadChildFromHtmlNode(input));
        Assert.Null(DataParser.LoadChildFromXamlNode(input));
    }

    [Fact]
    public void DataObjectAcceptsOnlyItsValueTypes()
    {
        // float and long are refused with ArgumentException, while int, double, string, ESDataList
        // and ESDataDictionary are accepted here.
        Assert.Throws<ArgumentException>(() => new ESDataObject(1.5f));
        Assert.Throws<ArgumentException>(() => new ESDataObject(1L));
        var changes = new List<string>();
        var obj = new ESDataObject(3);
        obj.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
        obj.Value = new ESDataList();

        // Assigning Value raises PropertyChanged once, naming Value.
        Assert.Equal(new[] { "Value" }, changes);
        // ValueTypeString gives the full type name for an ESDataList but the short name Int32 for
        // an int.
        Assert.Equal("FenleRo.Rin.ContentBrowserDataModel.ESDataList", obj.ValueTypeString);
        Assert.Equal("Int32", new ESDataObject(3).ValueTypeString);
    }

    [Fact]
    public void TypedGettersThrowOrReturnAsDocumented()
    {
        var number = new ESDataObject(2.5);
        Assert.Equal(2.5, number.DoubleValue);
        // Typed getters throw InvalidCastException on a type mismatch, except StringValue, which
        // gives null.
        Assert.Throws<InvalidCastException>(() => number.IntegerValue);
        Assert.Throws<InvalidCastException>(() => number.BooleanValue);
        Assert.Throws<InvalidCastException>(() => number.DictionaryValue);
        Assert.Null(number.StringValue);

        double d;
        int i;
        ESDataDictionary dict;
        // Try getters return false on a mismatch and set the out value to NaN for double and null
        // for the dictionary.
        Assert.False(new ESDataObject("x").TryGetDoubleValue(out d));
        Assert.True(double.IsNaN(d));
        Assert.False(number.TryGetIntValue(out i));
        Assert.False(number.TryGetDictionaryValue(out dict));
        Assert.Null(dict);
        Assert.True(new ESDataObject(new ESDataDictionary()).TryGetDictionaryValue(out dict));
    }

    [Fact]
    public void DictionaryIndexerAndMerge()
    {
        var target = new ESDataDictionary();
        var changes = new List<string>();
        target.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
        // A missing key reads as null instead of throwing.
        Assert.Null(target["missing"]);

        target["a"] = new ESDataObject(1);
        target["a"] = new ESDataObject(2);
        var other = new ESDataDictionary { { "a", new ESDataObject(3) }, { "b", new ESDataObject(4) } };
        target.MergeDictionary(other);

        // Each write to "a", whether by indexer or by merge, raises PropertyChanged named "a";
        // adding "b" through the merge raises nothing.
        Assert.Equal(new[] { "a", "a", "a" }, changes);
        // The merge stores the other dictionary's own object under "a".
        Assert.Same(other["a"], target["a"]);
        Assert.Equal(4, target["b"].IntegerValue);
    }

    [Fact]
    public void ListFindsFirstMatchingDictionary()
    {
        var first = new ESDataDictionary { { "Id", new ESDataObject("x") } };
        var second = new ESDataDictionary { { "Id", new ESDataObject("x") } };
        var list = new ESDataList
        {
            new ESDataObject(new ESDataDictionary()),
            new ESDataObject(first),
            new ESDataObject(second)
        };

        // Find skips the empty dictionary and returns the first dictionary whose Id is "x", even
        // though a later one matches too.
        Assert.Same(first, list.Find("Id", "x").DictionaryValue);
        Assert.Null(list.Find("Id", "y"));
        list.Insert(0, new ESDataObject("not a dictionary"));
        list.Insert(0, new ESDataObject());
        // Entries holding a string or no value are skipped rather than throwing.
        Assert.Same(first, list.Find("Id", "x").DictionaryValue);
    }
}
