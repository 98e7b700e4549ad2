/*
 * Generates a batch of random arithmetic problems and writes them to two text files in the
 * executable's directory. Settings start from built-in defaults and are overwritten from the
 * Settings section of config.ini when that file exists and parses. The bounds are then put in
 * order, and division is dropped when no nonzero divisor exists. Each problem is stored once as an
 * "expression = answer" string, and both output files come from that list, the one without answers
 * by cutting each string at its '='.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using IniParser.Model;

namespace automath
{
    class Program
    {
        static void Main(string[] args)
        {
            int numProblems = 50;
            int minValue = 1;
            int maxValue = 20;
            char[] operators = { '+', '-', '*', '/' };

            // The config is looked up next to the executable, not in the current working
            // directory.
            string configFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");
            if (File.Exists(configFilePath))
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var parser = new IniParser.FileIniDataParser();

                try
                {
                    IniData data = parser.ReadFile(configFilePath);
                    numProblems = int.Parse(data["Settings"]["NumProblems"]);
                    minValue = int.Parse(data["Settings"]["MinValue"]);
                    maxValue = int.Parse(data["Settings"]["MaxValue"]);
                    // Each comma-separated item is trimmed and its first character kept; an empty or
                    // blank item throws and lands in the catch below.
                    operators = data["Settings"]["Operators"].Split(',').Select(c => c.Trim()[0]).ToArray();
                }
                catch(Exception ex)
                {
                    // Values are assigned one at a time, so a failure keeps those read before it:
                    // if MaxValue fails to parse, NumProblems and MinValue come from the file
                    // while MaxValue stays 20.
                    Console.WriteLine("无法解析配置文件：" + ex.Message);
                }
            }
            else
            {
                Console.WriteLine("找不到配置文件，请检查！");
            }

            // Random.Next needs the smaller bound first, so bounds given the other way round are
            // swapped.
            if (minValue > maxValue)
                (minValue, maxValue) = (maxValue, minValue);
            // A range of only 0 holds no divisor, so division is left out.
            if (minValue == 0 && maxValue == 0)
                operators = operators.Where(o => o != '/').ToArray();
            if (operators.Length == 0)
            {
                Console.WriteLine("数值范围只有 0，无法出除法题，请检查配置文件！");
                return;
            }

            List<string> problems = new List<string>();
            Random random = new Random();

            // A zero or negative count skips the loop, and both files are still created, empty.
            for (int i = 0; i < numProblems; i++)
            {
                // The upper bound of Random.Next is exclusive, so the +1 makes maxValue reachable;
                // with the defaults both operands fall in 1..20.
                int num1 = random.Next(minValue, maxValue + 1);
                int num2 = random.Next(minValue, maxValue + 1);
                // Picks an index from 0 to Length-1, so an operator listed twice in the config is
                // picked twice as often.
                char op = operators[random.Next(operators.Length)];

                string expression = string.Format("{0} {1} {2}", num1, op, num2);
                string answer = "";

                switch (op)
                {
                    case '+':
                        answer = (num1 + num2).ToString();
                        break;
                    case '-':
                        answer = (num1 - num2).ToString();
                        break;
                    case '*':
                        answer = (num1 * num2).ToString();
                        break;
                    case '/':
                        // A zero divisor is drawn again; a range of only 0 never gets here.
                        // Integer division truncates: 17 ÷ 5 gives 3 ... 2.
                        while (num2 == 0)
                            num2 = random.Next(minValue, maxValue + 1);
                        // Truncation is toward zero and the remainder takes the dividend's sign,
                        // so -7 ÷ 2 gives -3 ... -1.
                        int quotient = num1 / num2;
                        int remainder = num1 % num2;
                        // The expression is rebuilt because num2 may have been redrawn, and it
                        // shows ÷ in place of '/'.
                        expression = string.Format("{0} ÷ {1}", num1, num2);
                        answer = string.Format("{0} ... {1}", quotient, remainder);
                        break;
                }

                problems.Add(expression + " = " + answer);
            }
            
            // One timestamp names both files so they pair up; names have one-second resolution,
            // and File.CreateText overwrites a file with the same name.
            DateTime now = DateTime.Now;
            string fileNameWithAnswer = string.Format("{0:yyyyMMddHHmmss}_有答案.txt", now);
            string filePathWithAnswer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileNameWithAnswer);

            using (StreamWriter sw = File.CreateText(filePathWithAnswer))
            {
                foreach (string problem in problems)
                {
                    sw.WriteLine(problem);
                }
            }

            string fileNameWithoutAnswer = string.Format("{0:yyyyMMddHHmmss}_没答案.txt", now);
            string filePathWithoutAnswer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileNameWithoutAnswer);

            using (StreamWriter sw = File.CreateText(filePathWithoutAnswer))
            {
                foreach (string problem in problems)
                {
                    // No operand or operator contains '=', so the first '=' is the one added when
                    // the problem was stored; trimming drops the space before it, and each problem
                    // is followed by a blank line.
                    string expression = problem.Substring(0, problem.IndexOf('='));
                    sw.WriteLine(expression.Trim() + " =");
                    sw.WriteLine();
                }
            }
            Console.WriteLine(string.Format("已生成 {0} 条数学题目，文件保存在 {1} 和 {2} 中。", numProblems, filePathWithAnswer, filePathWithoutAnswer));
        }
    }
}
