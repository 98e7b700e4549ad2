/*
 * Tests run the automath program's entry point in-process against a config.ini written beside the
 * test binaries. Run swaps Console.Out to capture the printed message, then reads the two
 * worksheet paths from it. It checks every answered line against arithmetic it does itself and
 * checks that the blank sheet matches the answered one. It deletes both sheets afterwards. The
 * config file and the console are shared by all tests, so each call to Run rewrites or removes the
 * file first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace automath.Tests
{
    public class ProgramTests
    {
        static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "config.ini");

        // Runs the program's Main with the given config.ini (none when null), checks both sheets and
        // returns what it printed with the parsed problems: first operand, operator, second operand.
        static (string output, List<(int, char, int)> problems) Run(string config)
        {
            // Deleting first keeps a config from an earlier call out of a null-config run;
            // File.Delete does not throw when the file is absent.
            File.Delete(ConfigPath);
            if (config != null)
                File.WriteAllText(ConfigPath, config);
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            // The finally block restores the real console even if Main throws, so later output is
            // not swallowed.
            try { Assembly.Load("automath").EntryPoint.Invoke(null, new object[] { new string[0] }); }
            finally { Console.SetOut(console); }

            // Group 1 is the answered sheet and group 2 the blank sheet, in the order the message
            // prints them.
            var paths = Regex.Match(output.ToString(), "保存在 (.+) 和 (.+) 中。");
            string withAnswer = paths.Groups[1].Value, withoutAnswer = paths.Groups[2].Value;
            string[] answered = File.ReadAllLines(withAnswer), blank = File.ReadAllLines(withoutAnswer);
            File.Delete(withAnswer);
            File.Delete(withoutAnswer);
            Assert.Equal(Path.GetFileName(withAnswer).Replace("_有答案", "_没答案"), Path.GetFileName(withoutAnswer));
            // The blank sheet holds two lines per problem: the question up to "=", then an empty
            // line.
            Assert.Equal(answered.Length * 2, blank.Length);

            var problems = new List<(int, char, int)>();
            for (int i = 0; i < answered.Length; i++)
            {
                var m = Regex.Match(answered[i], @"^(\d+) ([-+*÷]) (\d+) = (.+)$");
                Assert.True(m.Success, answered[i]);
                int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[3].Value);
                char op = m.Groups[2].Value[0];
                // Division answers are "quotient ... remainder", so 7 ÷ 2 expects "3 ... 1".
                string expected = op == '+' ? (a + b).ToString() : op == '-' ? (a - b).ToString()
                    : op == '*' ? (a * b).ToString() : string.Format("{0} ... {1}", a / b, a % b);
                Assert.Equal(expected, m.Groups[4].Value);
                Assert.Equal(answered[i].Substring(0, answered[i].IndexOf('=') + 1), blank[2 * i]);
                Assert.Equal("", blank[2 * i + 1]);
                problems.Add((a, op, b));
            }
            return (output.ToString(), problems);
        }

        static void AssertRange(List<(int a, char op, int b)> problems, int min, int max, string operators)
        {
            // Operands from both sides are pooled, and the exact Min and Max equalities require
            // the extremes to actually appear. Operators sort by char code, which gives "*+-÷".
            var operands = problems.SelectMany(p => new[] { p.a, p.b }).ToList();
            Assert.Equal(min, operands.Min());
            Assert.Equal(max, operands.Max());
            Assert.Equal(operators, new string(problems.Select(p => p.op).Distinct().OrderBy(c => c).ToArray()));
        }

        [Fact]
        public void WritesWorksheetFromConfig()
        {
            var (_, problems) = Run("[Settings]\nNumProblems=300\nMinValue=0\nMaxValue=4\nOperators=+, -, *, /\n");
            Assert.Equal(300, problems.Count);
            AssertRange(problems, 0, 4, "*+-÷");
            (_, problems) = Run("[Settings]\nNumProblems=300\nMinValue=0\nMaxValue=0\nOperators=+, /\n");
            AssertRange(problems, 0, 0, "+");
        }

        [Fact]
        public void UsesDefaultsWithoutConfig()
        {
            var (output, problems) = Run(null);
            Assert.Contains("找不到配置文件", output);
            Assert.Equal(50, problems.Count);
            // Without a config, the defaults are 50 problems with operands from 1 to 20.
            Assert.All(problems, p => Assert.True(p.Item1 >= 1 && p.Item1 <= 20 && p.Item3 >= 1 && p.Item3 <= 20));
        }

        [Fact]
        public void KeepsSettingsReadBeforeParseFailure()
        {
            // NumProblems is read before MinValue fails, so 400 is kept. The later MaxValue and
            // Operators lines are ignored, and defaults apply instead.
            var (output, problems) = Run("[Settings]\nNumProblems=400\nMinValue=x\nMaxValue=3\nOperators=+\n");
            Assert.Contains("无法解析配置文件", output);
            Assert.Equal(400, problems.Count);
            AssertRange(problems, 1, 20, "*+-÷");
            (output, problems) = Run("[Settings]\nNumProblems 400\n");
            Assert.Contains("无法解析配置文件", output);
            Assert.Equal(50, problems.Count);
        }
    }
}
