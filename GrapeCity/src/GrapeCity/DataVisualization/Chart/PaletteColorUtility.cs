/*
 * Maps a palette name to an ordered list of colour strings, each written as "#" followed by six
 * hex digits. The single static method switches on the exact name and builds a new list in each
 * branch, so every call returns a list the caller may change without affecting later calls. There
 * are 39 named palettes, and each holds either six or nine entries. Any other name, including one
 * that differs only in letter case, yields an empty list rather than an error.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
  /// <summary>
  /// The class keeps no fields, so a result depends only on the argument, and calls can be made in
  /// any order.
  /// </summary>
  public class PaletteColorUtility {
    /// <summary>
    /// Matching is ordinal and case-sensitive: getPaletteColors("Blue") returns six entries
    /// starting with "#0f6fc6", while "blue" or " Blue" falls through to the empty default. A null
    /// name matches no case label and also reaches the default branch.
    /// </summary>
    public static List<string> getPaletteColors(string paletteName) {
      switch (paletteName) {
        // Nine entries. As in every list here, order matters: index 0 is the first colour of the
        // palette and index 8 is the last.
        case "Standard":
          return new List<string>() {
            "#88bde6",
            "#fbb258",
            "#90cd97",
            "#f6aac9",
            "#bfa554",
            "#bc99c7",
            "#eddd46",
            "#f07e6e",
            "#8c8c8c"
          };
        // Six entries, so valid indices run from 0 to 5; the nine-entry palettes allow indices 0
        // to 8.
        case "Orange":
          return new List<string>() {
            "#e48312",
            "#bd582c",
            "#865640",
            "#9b8357",
            "#c2bc80",
            "#94a088"
          };
        case "Blue":
          return new List<string>() {
            "#0f6fc6",
            "#009dd9",
            "#0bd0d9",
            "#10cf9b",
            "#7cca62",
            "#a5c249"
          };
        // HighContrast ends with "#000000", which also closes Darkly, Cyborg and Dark, so those
        // four names return the same final colour.
        case "HighContrast":
          return new List<string>() {
            "#ff82b0",
            "#0dda2c",
            "#0021ab",
            "#bcf28c",
            "#19c23b",
            "#890d3a",
            "#607efd",
            "#1b7700",
            "#000000"
          };
        case "Median":
          return new List<string>() {
            "#94b6d2",
            "#dd8047",
            "#a5ab81",
            "#d8b25c",
            "#7ba79d",
            "#968c8c"
          };
        // "OrangeRed" and "RedOrange" use the same two words in opposite order, but they are
        // separate labels that return different lists.
        case "OrangeRed":
          return new List<string>() {
            "#d34817",
            "#9b2d1f",
            "#a28e6a",
            "#956251",
            "#918485",
            "#855d5d"
          };
        case "GreenYellow":
          return new List<string>() {
            "#99cb38",
            "#63a537",
            "#37a76f",
            "#44c1a3",
            "#4eb3cf",
            "#51c3f9"
          };
        case "BlueWarm":
          return new List<string>() {
            "#4a66ac",
            "#629dd1",
            "#297fd5",
            "#7f8fa9",
            "#5aa2ae",
            "#9d90a0"
          };
        // "#84acb6" here also appears in Violet, and "#2683c6" also appears in Blue2. Because
        // palettes share some entries, a colour value alone does not show which palette it came
        // from.
        case "BlueGreen":
          return new List<string>() {
            "#3494ba",
            "#58b6c0",
            "#75bda7",
            "#7a8c8e",
            "#84acb6",
            "#2683c6"
          };
        case "Marquee":
          return new List<string>() {
            "#418ab3",
            "#a6b727",
            "#f69200",
            "#838383",
            "#fec306",
            "#df5327"
          };
        case "Slipstream":
          return new List<string>() {
            "#4e67c8",
            "#5eccf3",
            "#a7ea52",
            "#5dceaf",
            "#ff8021",
            "#f14124"
          };
        // Flatly and Darkly share "#3498db", "#f39c12" and "#e74c3c", but at different positions:
        // "#3498db" is index 1 in Flatly and index 2 in Darkly.
        case "Flatly":
          return new List<string>() {
            "#18bc9c",
            "#3498db",
            "#f39c12",
            "#6cc1be",
            "#99a549",
            "#8f54b5",
            "#e74c3c",
            "#8a9899",
            "#2c3e50"
          };
        // The case label is spelled "Cerulan", and a caller must pass exactly that spelling to get
        // these nine entries.
        case "Cerulan":
          return new List<string>() {
            "#033e76",
            "#87c048",
            "#59822c",
            "#53b3eb",
            "#fc6506",
            "#d42323",
            "#e3bb00",
            "#cccccc",
            "#222222"
          };
        // "Office2010" and "Office" are separate labels with different six-entry lists, and
        // neither name matches the other as a prefix.
        case "Office2010":
          return new List<string>() {
            "#4f81bd",
            "#c0504d",
            "#9bbb59",
            "#8064a2",
            "#4bacc6",
            "#f79646"
          };
        case "Light":
          return new List<string>() {
            "#ddca9a",
            "#778deb",
            "#cb9fbb",
            "#b5eae2",
            "#7270be",
            "#a6c7a7",
            "#9e95c7",
            "#95b0c7",
            "#9b9b9b"
          };
        case "Paper":
          return new List<string>() {
            "#a5b592",
            "#f3a447",
            "#e7bc29",
            "#d092a7",
            "#9c85c0",
            "#809ec2"
          };
        case "Darkly":
          return new List<string>() {
            "#375a7f",
            "#00bc8c",
            "#3498db",
            "#f39c12",
            "#e74c3c",
            "#8f61b3",
            "#b08725",
            "#4a4949",
            "#000000"
          };
        case "Slate":
          return new List<string>() {
            "#7493cd",
            "#f99820",
            "#71b486",
            "#e4a491",
            "#cb883b",
            "#ae83a4",
            "#bacc5c",
            "#e5746a",
            "#505d65"
          };
        case "Coral":
          return new List<string>() {
            "#84d0e0",
            "#f48256",
            "#95c78c",
            "#efa5d6",
            "#ba8452",
            "#ab95c2",
            "#ede9d0",
            "#e96b7d",
            "#888888"
          };
        case "Cocoa":
          return new List<string>() {
            "#466bb0",
            "#c8b422",
            "#14886e",
            "#b54836",
            "#6e5944",
            "#8b3872",
            "#73b22b",
            "#b87320",
            "#141414"
          };
        case "RedOrange":
          return new List<string>() {
            "#e84c22",
            "#ffbd47",
            "#b64926",
            "#ff8427",
            "#cc9900",
            "#b22600"
          };
        // "Blue2" is its own label, distinct from "Blue". Likewise "Violet2" is distinct from
        // "Violet", and each pair returns different lists.
        case "Blue2":
          return new List<string>() {
            "#1cade4",
            "#2683c6",
            "#27ced7",
            "#42ba97",
            "#3e8853",
            "#62a39f"
          };
        case "Organic":
          return new List<string>() {
            "#9c88d9",
            "#a3d767",
            "#8ec3c0",
            "#e9c3a9",
            "#91ab36",
            "#d4ccc0",
            "#61bbd8",
            "#e2d76f",
            "#80715a"
          };
        case "Dark":
          return new List<string>() {
            "#005fad",
            "#f06400",
            "#009330",
            "#e400b1",
            "#b65800",
            "#6a279c",
            "#d5a211",
            "#dc0127",
            "#000000"
          };
        case "RedViolet":
          return new List<string>() {
            "#e32d91",
            "#c830cc",
            "#4ea6dc",
            "#4775e7",
            "#8971e1",
            "#d54773"
          };
        case "Yellow":
          return new List<string>() {
            "#ffca08",
            "#f8931d",
            "#ce8d3e",
            "#ec7016",
            "#e64823",
            "#9c6a6a"
          };
        case "YellowOrange":
          return new List<string>() {
            "#f0a22e",
            "#a5644e",
            "#b58b80",
            "#c3986d",
            "#a19574",
            "#c17529"
          };
        case "Cyborg":
          return new List<string>() {
            "#2a9fd6",
            "#77b300",
            "#9933cc",
            "#ff8800",
            "#cc0000",
            "#00cca3",
            "#3d6dcc",
            "#525252",
            "#000000"
          };
        case "Superhero":
          return new List<string>() {
            "#5cb85c",
            "#f0ad4e",
            "#5bc0de",
            "#d9534f",
            "#9f5bde",
            "#46db8c",
            "#b6b86e",
            "#4e5d6c",
            "#2b3e4b"
          };
        case "Midnight":
          return new List<string>() {
            "#83aaca",
            "#e37849",
            "#14a46a",
            "#e097da",
            "#a26d54",
            "#a584b7",
            "#d89c54",
            "#e86996",
            "#2c343b"
          };
        case "Modern":
          return new List<string>() {
            "#2d9fc7",
            "#ec993c",
            "#89c235",
            "#e377a4",
            "#a68931",
            "#a672a6",
            "#d0c041",
            "#e35855",
            "#68706a"
          };
        case "Violet":
          return new List<string>() {
            "#ad84c6",
            "#8784c7",
            "#5d739a",
            "#6997af",
            "#84acb6",
            "#6f8183"
          };
        case "Violet2":
          return new List<string>() {
            "#92278f",
            "#9b57d3",
            "#755dd9",
            "#665eb8",
            "#45a5ed",
            "#5982db"
          };
        case "Aspect":
          return new List<string>() {
            "#f07f09",
            "#9f2936",
            "#1b587c",
            "#4e8542",
            "#604878",
            "#c19859"
          };
        case "Zen":
          return new List<string>() {
            "#7bb5ae",
            "#e2d287",
            "#92b8da",
            "#eac4cb",
            "#7b8bbd",
            "#c7d189",
            "#b9a0c8",
            "#dfb397",
            "#a9a9a9"
          };
        case "Office":
          return new List<string>() {
            "#5b9bd5",
            "#ed7d31",
            "#a5a5a5",
            "#ffc000",
            "#4472c4",
            "#70ad47"
          };
        case "Red":
          return new List<string>() {
            "#a5300f",
            "#d55816",
            "#e19825",
            "#b19c7d",
            "#7f5f52",
            "#b27d49"
          };
        // Each Grayscale entry has equal red, green and blue digits, and the entries run from the
        // lightest, "#dddddd", to the darkest, "#4d4d4d".
        case "Grayscale":
          return new List<string>() {
            "#dddddd",
            "#b2b2b2",
            "#969696",
            "#808080",
            "#5f5f5f",
            "#4d4d4d"
          };
        case "Green":
          return new List<string>() {
            "#549e39",
            "#8ab833",
            "#c0cf3a",
            "#029676",
            "#4ab5c4",
            "#0989b1"
          };
        // Unknown names return an empty list, not null, so callers can read Count or iterate
        // without a null check. Reading element 0 of this list throws ArgumentOutOfRangeException.
        default:
          return new List<string>();
      }
    }
  }
}
