/*
 * Evaluates a text formula over named inputs. IOParams bind names to live variables, read through
 * pValue, State and Deleted. IOStringParams bind names to sub-formulas that are inlined wherever
 * the name appears. The Function setter normalizes the text and marks it new; the next
 * GetFuncResult checks and evaluates it with CalculateFunc, which keeps replacing a function call,
 * a bracket group or one operator by its value in square brackets until one operand remains. Only
 * when that pass succeeds is an OperClass tree built and cached in FastCalc; later calls walk the
 * tree instead of reparsing. Failures leave a message in LastError and a code in LastErrorCode.
 */
using System;
using System.Collections;
using OpenNETCF;

namespace SELVETIX
{
    /// <summary>
    /// Every mutator and the evaluation lock on the instance itself, so outside code that locks the
    /// same FuncCalc object also blocks these methods.
    /// </summary>
    public class FuncCalc
    {
        /// <summary>
        /// Setting runs NoSpace first, so both the comparison and the stored text use the
        /// normalized form: assigning ' D1 + 2 ' while cFunction is already 'D1+2' changes nothing
        /// and keeps the cached tree.
        /// </summary>
        public string Function
        {
            get { return cFunction; }
            set
            {
                NoSpace(ref value);
                // Only a real change marks the function new; assigning the same text again keeps
                // FastCalc and skips the full string evaluation.
                if (value != cFunction)
                {
                    lock (this)
                    {
                        cFunction = value;
                        FuncIsNew = true;
                    }
                }
            }
        }
        /// <summary>
        /// ParamSelect sets UsedByFunc again for each IOParams entry the string evaluator reads, so
        /// clearing the flags before a fresh evaluation shows which inputs the current formula
        /// refers to. The cached tree path through OperClass never sets the flag.
        /// </summary>
        public void ClrUsedParamsFlag()
        {
            lock (this)
            {
                int i;
                for (i = 0; i < IOParams.Count; i++)
                {
                    TParam tmp = (TParam)IOParams[i];
                    tmp.UsedByFunc = false;
                }
            }
        }

        /// <summary>
        /// Names are matched exactly. With duplicate names ParamSelect ends up with the last good
        /// match, while OperClass takes the first. FuncIsNew makes the next GetFuncResult rebuild
        /// the tree, which holds direct references to TParam objects.
        /// </summary>
        public void AddParam(string name, SELVETIX.Variables.NamesClass val)
        {
            lock (this)
            {
                IOParams.Add(new TParam(name, val));
                FuncIsNew = true;
            }
        }

        /// <summary>
        /// The index is zero-based and an index past the end is ignored. After removal the
        /// remaining inputs are renamed D1, D2, … in list order, whatever names they were added
        /// with: deleting index 0 from D1, D2, D3 leaves the former D2 as D1 and the former D3 as
        /// D2.
        /// </summary>
        public void DelParam(int index)
        {
            lock (this)
            {
                if (index >= IOParams.Count) return;
                TParam tmp = (TParam)IOParams[index];
                // With Var cleared, any remaining reference to this TParam reports Error 255 and
                // Value 0.
                tmp.Var = null;
                IOParams.RemoveAt(index);
                IOParams.TrimToSize();
                for (int i = 1; i <= IOParams.Count; i++)
                {
                    TParam x = (TParam)IOParams[i - 1];
                    x.name = "D" + i.ToString();
                }
                FuncIsNew = true;
            }
        }

        /// <summary>
        /// Registers a named sub-formula. Where the name appears as an operand, CalculateFunc
        /// evaluates val recursively and OperClass parses val and copies the resulting node in
        /// place of the name. It is searched only after number parsing and the IOParams lookup
        /// fail, so an IOParams entry with the same name takes precedence.
        /// </summary>
        public void AddParam(string name, string val)
        {
            lock (this)
            {
                IOStringParams.Add(new TSParam(name, val));
                FuncIsNew = true;
            }
        }

        /// <summary>
        /// Removes all inputs and shrinks the list's capacity. FuncIsNew forces the next evaluation
        /// to resolve names again, and that evaluation reports code 100 for any name still in the
        /// formula.
        /// </summary>
        public void ClrParam()
        {
            lock (this)
            {
                IOParams.Clear();
                IOParams.TrimToSize();
                FuncIsNew = true;
            }
        }
        /// <summary>
        /// Only empties the list; FuncIsNew is not set here. A tree that is already built keeps the
        /// sub-formulas it copied until something else marks the function new.
        /// </summary>
        public void ClrStringParam()
        {
            lock (this)
            {
                IOStringParams.Clear();
            }
        }

        /// <summary>
        /// Expression tree node, whose kind is chosen by Operator. 'n' holds the number X; 'd'
        /// reads Param; a one-character operator combines X1 and X2. A function name such as 'sin'
        /// applies to X2 alone, and 'pi' and 'e' have no children. Error and Value walk the tree on
        /// each read, so parameter values are fetched live.
        /// </summary>
        private class OperClass
        {
            private FuncCalc FC = null;
            private string Operator = "";
            private OperClass X1 = null;
            private OperClass X2 = null;
            /// <summary>
            /// Splits Func at the rightmost operator outside parentheses, trying the loosest
            /// priority group first. Scanning from the right makes equal operators group left:
            /// 'a-b-c' gives X1 'a-b' and X2 'c'. A leading minus leaves an empty left side that
            /// parses as 'n' with X 0, so '-5' is 0-5. Any exception during parsing is swallowed
            /// and leaves the node as built so far.
            /// </summary>
            public OperClass(FuncCalc FC, string Func)
            {
                // k is the parenthesis depth seen while scanning from the right: ')' raises it and
                // '(' lowers it, so an operator is taken only where k is 0. A balanced string
                // brings k back to 0 by the end of each scan, so the next group starts at depth 0.
                int k = 0;
                this.FC = FC;
                try
                {
                    while (true)
                    {
                        #region Ищем минимальное выражение для операторов
                        // An empty operand, such as the left side of a leading '-' or '+', becomes
                        // the number 0.
                        if (Func.Length == 0) { Operator = "n"; return; }
                        for (int i = Func.Length - 1; i > -1; i--) //Поиск операторов с минимальным приоритетом | & < > =
                        {
                            if (Func[i] == ')') k++;
                            if (Func[i] == '(') k--;
                            if (k == 0)
                            {
                                // Comparisons and the logical | and & share the loosest priority.
                                // In 'a<b&c' the rightmost '&' is split first, giving X1 'a<b' and
                                // X2 'c'.
                                if (Func[i] == '|' || Func[i] == '&' || Func[i] == '<' || Func[i] == '>' || Func[i] == '=')
                                {
                                    Operator += Func[i];
                                    X1 = new OperClass(FC, Func.Substring(0, i));
                                    X2 = new OperClass(FC, Func.Substring(i + 1));
                                    return;
                                }
                            }
                        }
                        for (int i = Func.Length - 1; i > -1; i--) //Поиск операторов с следующим приоритетом + -
                        {
                            if (Func[i] == ')') k++;
                            if (Func[i] == '(') k--;
                            if (k == 0)
                            {
                                if (Func[i] == '+' || Func[i] == '-')
                                {
                                    Operator += Func[i];
                                    X1 = new OperClass(FC, Func.Substring(0, i));
                                    X2 = new OperClass(FC, Func.Substring(i + 1));
                                    return;
                                }
                            }
                        }
                        for (int i = Func.Length - 1; i > -1; i--) //Поиск операторов с следующим приоритетом * /
                        {
                            if (Func[i] == ')') k++;
                            if (Func[i] == '(') k--;
                            if (k == 0)
                            {
                                if (Func[i] == '*' || Func[i] == '/')
                                {
                                    Operator += Func[i];
                                    X1 = new OperClass(FC, Func.Substring(0, i));
                                    X2 = new OperClass(FC, Func.Substring(i + 1));
                                    return;
                                }
                            }
                        }
                        // Scanning from the right here too means '2^3^2' parses as (2^3)^2, which
                        // is 64.
                        for (int i = Func.Length - 1; i > -1; i--) //Поиск операторов с следующим приоритетом ^
                        {
                            if (Func[i] == ')') k++;
                            if (Func[i] == '(') k--;
                            if (k == 0 && Func[i] == '^')
                            {
                                Operator += Func[i];
                                X1 = new OperClass(FC, Func.Substring(0, i));
                                X2 = new OperClass(FC, Func.Substring(i + 1));
                                return;
                            }
                        }
                        // Reached only when no operator lies outside parentheses. If the whole
                        // text is wrapped, one outer pair is removed and the scans restart:
                        // '((D1))' becomes '(D1)' and then 'D1'. Text such as 'sin(x)' is not
                        // wrapped and falls through to the function check.
                        if (Func[0] == '(' && Func[Func.Length - 1] == ')') Func = Func.Substring(1, Func.Length - 2);
                        else break;
                    }
                    int StartPos;
                    string res;
                    bool IsIt;
                    // FuncDetect finds the first known function or constant name anywhere in Func.
                    // For 'sin(D1)' it gives StartPos 0 and res 'sin'. The argument is the text
                    // between the '(' right after the name and the last ')' in Func, here 'D1'. A
                    // name with no '(' after it, such as 'pi', sets only Operator and gets no
                    // child.
                    FC.FuncDetect(Func, out StartPos, out res, out IsIt);
                    if (IsIt)
                    {
                        Operator = res;
                        // Requires '(' plus at least one more character after the name before the
                        // bracket is looked at: for 'sin(x)', 6 > 0+3+2.
                        if (Func.Length > StartPos + res.Length + 2 && Func[StartPos + res.Length] == '(')
                        {
                            int lastind = Func.LastIndexOf(')');
                            if (lastind == -1) return;
                            X2 = new OperClass(FC, Func.Substring(StartPos + res.Length + 1, lastind - StartPos - res.Length - 1));
                        }
                    }
                    #endregion
                    #region Если достигли минимума
                    // For function text the conversion fails and the name lookups below find
                    // nothing, so the Operator set above stays; a plain number replaces it with
                    // 'n'.
                    try
                    {
                        // Parsing uses Convert.ToSingle with the current culture, so a literal
                        // keeps only single precision: 0.1 is held as 0.100000001490116 when read
                        // back as a double.
                        X = Convert.ToSingle(Func);
                        Operator = "n";
                    }
                    catch
                    {
                        // The first input whose name equals the whole text turns the node into a
                        // 'd' leaf. The leaf holds the TParam itself, not a snapshot of its value.
                        if (FC.IOParams.Count > 0)
                        {
                            for (int i = 0; i < FC.IOParams.Count; i++)
                            {
                                TParam tmp = (TParam)FC.IOParams[i];
                                if (tmp.name == Func)
                                {
                                    Operator = "d";
                                    Param = tmp;
                                    break;
                                }
                            }
                        }
                        // String parameters are searched only when no input matched. A name found
                        // nowhere leaves Operator empty, and the node then reads as 0 with no
                        // error; the string evaluator reports such a name with code 100.
                        if (Operator != "d")
                        {
                            for (int i = 0; i < FC.IOStringParams.Count; i++)
                            {
                                TSParam ts = (TSParam)FC.IOStringParams[i];
                                if (ts.name == Func)
                                {
                                    OperClass sub = new OperClass(FC, ts.Value);
                                    // The sub-formula's tree is copied into this node, so the name
                                    // disappears from the tree. Later changes to IOStringParams do
                                    // not reach a tree that is already built.
                                    Operator = sub.Operator; X1 = sub.X1; X2 = sub.X2; X = sub.X; Param = sub.Param;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion
                }
                catch { }
            }

            /// <summary>
            /// Returns the first parameter code in the tree that is neither 0 nor 6, searching
            /// depth first with X1 before X2; returns 0 when there is none. A 'd' leaf returns its
            /// own code even when it is 6, and parents treat 0 and 6 alike as no error. For a
            /// failing leaf the message is written into FC.LastError, so reading Error changes
            /// state.
            /// </summary>
            public byte Error
            {
                get
                {
                    if (Operator == "d") //найден параметр
                    {
                        if (Param != null)
                        {
                            byte b = Param.Error;
                            switch (b)
                            {
                                case 0:
                                case 6:
                                    break;
                                default:
                                    // Same message table as in ParamSelect. 1 means the channel
                                    // value is out of range, 3 a sensor break, 99 a device that
                                    // does not respond or was removed. 254 means a deleted
                                    // parameter (from TParam when Var.Deleted) and 255 an input
                                    // with no variable. Any other code is reported as an ADC
                                    // error.
                                    FC.LastError = "Ошибка параметра " + Param.name + "-" + Param.RealName + ": ";
                                    FC.LastErrorCode = b;
                                    switch (FC.LastErrorCode)
                                    {
                                        case 0x01:
                                            FC.LastError += "-AL- (выход значения канала за диапазон)";
                                            break;
                                        case 0x03:
                                            FC.LastError += "обрыв датчика";
                                            break;
                                        case 99:
                                            FC.LastError += "устройство не отвечает или удалено";
                                            break;
                                        case 254:
                                            FC.LastError += "параметр удалён. Скорректируйте формулу.";
                                            break;
                                        case 255:
                                            FC.LastError += "параметр недоступен";
                                            break;
                                        default:
                                            FC.LastError += "ошибка АЦП";
                                            break;
                                    }
                                    break;
                            }
                            return b;
                        }
                    }
                    else
                    {
                        if (X1 != null) //Проверяем оператор X1
                        {
                            byte b = X1.Error;
                            switch (b)
                            {
                                case 0:
                                case 6:
                                    break;
                                default:
                                    return b;
                            }
                        }
                        if (X2 != null) //Проверяем оператор X2
                        {
                            byte b = X2.Error;
                            switch (b)
                            {
                                case 0:
                                case 6:
                                    break;
                                default:
                                    return b;
                            }
                        }
                    }
                    return 0;
                }
            }
            /// <summary>
            /// Computes recursively from current parameter values on every read; nothing is cached.
            /// Comparisons and logic give 1 or 0, and any value above 0 counts as true: '&amp;' of
            /// 0.5 and 2 gives 1, while -1 counts as false.
            /// </summary>
            public double Value
            {
                get
                {
                    if (Operator == "n") return X;
                    if (Operator == "d")
                    {
                        // A 'd' node whose Param is null falls through the checks below and reads
                        // as 0.
                        if (Param != null) return Param.Value;
                    }
                    // Binary operator nodes always have both children. Function nodes have only
                    // X2, so they skip this switch.
                    if (X2 != null && X1 != null)
                    {
                        switch (Operator[0])
                        {
                            case '|':
                                if ((X1.Value > 0) || (X2.Value > 0)) return 1;
                                else return 0;
                            case '&':
                                if ((X1.Value > 0) && (X2.Value > 0)) return 1;
                                else return 0;
                            case '<':
                                if (X1.Value < X2.Value) return 1;
                                else return 0;
                            case '>':
                                if (X1.Value > X2.Value) return 1;
                                else return 0;
                            case '=':
                                if (X1.Value == X2.Value) return 1;
                                else return 0;
                            case '+':
                                return X1.Value + X2.Value;
                            case '-':
                                return X1.Value - X2.Value;
                            case '*':
                                return X1.Value * X2.Value;
                            // Division by zero does not fail here: 5/0 returns Double.MaxValue,
                            // whereas the string evaluator stops with code 101. The tree is only
                            // used after that evaluator succeeded, so this case comes up when an
                            // input becomes 0 later.
                            case '/':
                                {
                                    double x = X2.Value;
                                    if (x != 0) return X1.Value / x;
                                    else return Double.MaxValue;
                                }
                            case '^':
                                // '^' has no special case here; the result of MathEx.Pow is
                                // returned as it is.
                                return MathEx.Pow(X1.Value, X2.Value);
                        }
                    }
                    // res stays 0 for a node that reaches none of the cases below. That includes
                    // an unresolved name and a recognized function name with no branch here, such
                    // as 'sqr' or 'mod'.
                    double res = 0;
                    if (Operator == "pi")
                    {
                        res = MathEx.PI;
                        return res;
                    }
                    if (Operator == "e")
                    {
                        res = MathEx.E;
                        return res;
                    }
                    // Unary functions apply to X2. An exception from a math call is caught, and
                    // the node returns whatever res held at that moment, normally 0.
                    if (X2 != null)
                    {
                        try
                        {
                            // Logical not: an argument of 0 or below gives 1, above 0 gives 0.
                            if (Operator == "!")
                            {
                                if (X2.Value > 0) res = 0;
                                else res = 1;
                                return res;
                            }
                            if (Operator == "lg")
                            {
                                res = MathEx.Log10(X2.Value);
                                return res;
                            }
                            if (Operator == "ln")
                            {
                                res = MathEx.Log(X2.Value);
                                return res;
                            }
                            if (Operator == "cos")
                            {
                                res = MathEx.Cos(X2.Value);
                                return res;
                            }
                            if (Operator == "sin")
                            {
                                res = MathEx.Sin(X2.Value);
                                return res;
                            }
                            if (Operator == "tg")
                            {
                                res = MathEx.Tan(X2.Value);
                                return res;
                            }
                            if (Operator == "cosh")
                            {
                                res = MathEx.Cosh(X2.Value);
                                return res;
                            }
                            if (Operator == "sinh")
                            {
                                res = MathEx.Sinh(X2.Value);
                                return res;
                            }
                            if (Operator == "tgh")
                            {
                                res = MathEx.Tanh(X2.Value);
                                return res;
                            }
                            // exp sets res without returning. No later name matches, so control
                            // reaches the final return res with the exponential.
                            if (Operator == "exp")
                            {
                                res = MathEx.Exp(X2.Value);
                            }
                            // Converting to decimal throws for NaN, infinities and magnitudes
                            // beyond decimal range; the catch then leaves the result at 0.
                            if (Operator == "abs")
                            {
                                res = (double)MathEx.Abs((decimal)X2.Value);
                                return res;
                            }
                            if (Operator == "sqrt")
                            {
                                res = MathEx.Sqrt(X2.Value);
                                return res;
                            }
                            if (Operator == "round")
                            {
                                res = MathEx.Round(X2.Value);
                                return res;
                            }
                            if (Operator == "arctg")
                            {
                                res = MathEx.Atan(X2.Value);
                                return res;
                            }
                            if (Operator == "arccos")
                            {
                                res = MathEx.Acos(X2.Value);
                                return res;
                            }
                            if (Operator == "arcsin")
                            {
                                res = MathEx.Asin(X2.Value);
                                return res;
                            }
                        }
                        catch { }
                    }
                    return res;
                }
            }
            /// <summary>
            /// Number held by an 'n' node. It stays 0 by default, which is also how an empty
            /// operand reads.
            /// </summary>
            private double X = 0;
            /// <summary>
            /// Input read by a 'd' node. It is the same object as in FC.IOParams, so value and
            /// state changes show up on the next read.
            /// </summary>
            private TParam Param = null;
        }

        /// <summary>
        /// Named link to a variable. name is what formulas refer to; Var supplies the value and the
        /// state code.
        /// </summary>
        private class TParam
        {
            public string name = "";
            public SELVETIX.Variables.NamesClass Var = null;
            public bool UsedByFunc = false;

            /// <summary>
            /// An unbound input reads as 0; its Error of 255 is what keeps that 0 from being used.
            /// </summary>
            public double Value
            {
                get
                {
                    if (Var != null)
                        return Var.pValue;
                    return 0;
                }
            }
            /// <summary>
            /// Deleted takes precedence over State, and an input with no variable gives 255. Any
            /// other code comes straight from Var.State.
            /// </summary>
            public byte Error
            {
                get
                {
                    if (Var != null)
                    {
                        if (Var.Deleted == true)
                            return 254;
                        return Var.State;
                    }
                    return 255;
                }
            }
            /// <summary>
            /// Variable name shown in error messages, or 'Пусто' ('Empty') when no variable is
            /// bound.
            /// </summary>
            public string RealName
            {
                get
                {
                    if (Var != null)
                    {
                        return Var.Name;
                    }
                    return "Пусто";
                }
            }

            public TParam(string name, SELVETIX.Variables.NamesClass Var)
            {
                this.name = name;
                this.Var = Var;
            }
        }
        /// <summary>
        /// Value is stored as given; NoSpace normalizes only the main Function text, not
        /// sub-formulas.
        /// </summary>
        private class TSParam
        {
            public string name = "";
            public string Value = "";

            public TSParam(string name, string val)
            {
                this.name = name;
                Value = val;
            }
        }

        /// <summary>
        /// Normalized formula text. It starts as '0', so a fresh instance evaluates to 0 without
        /// any inputs.
        /// </summary>
        private string cFunction = "0";
        /// <summary>
        /// True while the text or the input list has changed since the last successful evaluation;
        /// GetFuncResult then reruns the string evaluator and rebuilds FastCalc.
        /// </summary>
        private bool FuncIsNew = true;
        /// <summary>
        /// Cached tree. It is null until the first successful evaluation and replaced only on a
        /// successful pass while FuncIsNew is true.
        /// </summary>
        private OperClass FastCalc = null;
        /// <summary>
        /// List order matters: DelParam renames entries D1, D2, … by position.
        /// </summary>
        private ArrayList IOParams = new ArrayList();          //TParam
        private ArrayList IOStringParams = new ArrayList();    //TSParam
        #region Получить значение функции - double GetFuncResult(out bool err)
        /// <summary>
        /// Takes one of two paths. When the function is new, the result comes from CalculateFunc,
        /// and a tree is built only if that succeeded. Otherwise the cached tree's Error is read
        /// first, and its Value only when the code is 0 or 6. After a failed first pass FuncIsNew
        /// stays true, so every later call repeats the full string evaluation until one succeeds.
        /// err true means the result is not usable and LastError holds the reason.
        /// </summary>
        public double GetFuncResult(out bool err)
        {
            double res = 0;
            byte b = 0;
            err = false;
            // Checked outside the lock. An empty text, including whitespace-only text that NoSpace
            // reduced to nothing, returns 0 without error.
            if (Function.Length == 0) return 0;
            lock (this)
            {
                if (FuncIsNew)
                {
                    CalculateFunc(Function, out res, out err);
                    if (err == false)
                    {
                        FastCalc = new OperClass(this, Function);
                        FuncIsNew = false;
                    }
                }
                else
                {
                    if (FastCalc != null)
                    {
                        b = FastCalc.Error;
                        switch (b)
                        {
                            case 0:
                            case 6:
                                res = FastCalc.Value;
                                break;
                            default:
                                err = true;
                                break;
                        }
                    }
                }
            }
            return res;
        }
        #endregion

        /// <summary>
        /// Message of the most recent failure. No method here clears it, so after a success it
        /// still holds the earlier message. The texts are in Russian.
        /// </summary>
        public string LastError = "";
        /// <summary>
        /// Codes 100 to 108 come from the string evaluator's own checks; other values are parameter
        /// state codes. No method here resets it to 0.
        /// </summary>
        public byte LastErrorCode = 0;
        #region Убрать пробелы и _ - void NoSpace(ref string Str)
        /// <summary>
        /// Trims the text and removes every space and underscore, then collapses runs of '&amp;' to
        /// one: 'D1 &amp;&amp; D_2' becomes 'D1&amp;D2'. Underscores are removed only from formula
        /// text, not from parameter names.
        /// </summary>
        private void NoSpace(ref string Str)
        {
            Str = Str.Trim();
            for (int i = 0; i < Str.Length; i++)
            {
                // Stepping i back after a removal re-checks the same index, so adjacent spaces are
                // all removed.
                if (Str[i] == ' ' || Str[i] == '_') { Str = Str.Remove(i, 1); i--; }
            }
            if (Str.Length > 0)
                for (int i = 0; i < Str.Length - 1; i++)
                {
                    // 'a&&&b' becomes 'a&&b' and then 'a&b', because i steps back after each
                    // removal.
                    if (Str[i] == '&' && Str[i + 1] == '&') { Str = Str.Remove(i, 1); i--; }
                }
        }
        #endregion
        #region Выбор параметра - void PatamSelect(string Param, out double x, out bool err)
        /// <summary>
        /// Turns one operand text into a number, in this order. Empty text gives 0 without error.
        /// One enclosing pair of [ ] from InsertdoubleToStr is stripped. A numeric text is parsed
        /// directly. Otherwise a leading '-' is split off and the rest is looked up in IOParams,
        /// then in IOStringParams. Anything still unresolved fails with code 100.
        /// </summary>
        private void ParamSelect(string Param, out double x, out bool err)
        {
            x = 0;
            int i;
            int g = 0;
            bool neg = false;
            err = false;
            if (Param == "") { x = 0; return; }
            // '[12.500000000]' becomes '12.500000000'; a lone '[' is too short to be stripped.
            if (Param.Length > 1 && Param[0] == '[' && Param[Param.Length - 1] == ']') Param = Param.Substring(1, Param.Length - 2);
            try
            { x = Convert.ToSingle(Param); }
            catch
            {
                // g other than 0 means the operand is still unresolved.
                g = 2;
                x = 0;
            }
            // '-D1' with D1 at 4 gives -4. A numeric text such as '-3' was already parsed above
            // and never reaches here.
            if (g != 0)
                if (Param.Length > 1 && Param[0] == '-') { neg = true; Param = Param.Substring(1, Param.Length - 1); }
            if (g != 0)
            {
                if (IOParams.Count > 0)
                {
                    // There is no break, so every entry with this name is visited. With duplicate
                    // names the last good entry sets x, and the first entry with a bad state ends
                    // the call with an error. UsedByFunc is set on each matched entry.
                    foreach (TParam tmp in IOParams)
                    {
                        if (tmp.name == Param)
                        {
                            #region Есля есть ошибка вычисления - Error
                            // States 0 and 6 count as usable values; any other code fails the
                            // whole evaluation.
                            if (tmp.Error != 0 && tmp.Error != 6)
                            {
                                LastError = "Ошибка параметра " + tmp.name + "-" + tmp.RealName + ": ";
                                LastErrorCode = tmp.Error;
                                switch (LastErrorCode)
                                {
                                    case 0x01:
                                        LastError += "-AL- (выход значения канала за диапазон)";
                                        break;
                                    case 0x03:
                                        LastError += "обрыв датчика";
                                        break;
                                    case 99:
                                        LastError += "устройство не отвечает или удалено";
                                        break;
                                    case 254:
                                        LastError += "параметр удалён. Скорректируйте формулу.";
                                        break;
                                    case 255:
                                        LastError += "параметр недоступен";
                                        break;
                                    default:
                                        LastError += "ошибка АЦП";
                                        break;
                                }
                                x = 0;
                                err = true;
                                return;
                            }
                            #endregion
                            g = 0;
                            tmp.UsedByFunc = true;
                            x = tmp.Value;
                            if (neg) x = -x;
                        }
                    }
                }
            }
            // A string parameter is evaluated in full by CalculateFunc, which can call ParamSelect
            // again, so a sub-formula may refer to inputs and to other string parameters.
            if (g != 0 && IOStringParams.Count > 0)
            {
                for (i = 0; i < IOStringParams.Count; i++)
                {
                    if (((TSParam)IOStringParams[i]).name == Param)
                    {
                        g = 0;
                        CalculateFunc(((TSParam)IOStringParams[i]).Value, out x, out err);
                        if (err) break;
                    }
                }
            }
            // Reached when the text is neither a number nor a known name, including text that
            // still holds operators.
            if (g != 0)
            {
                LastErrorCode = 100;
                LastError = "Неверный параметр или переменная( " + Param + " )";
                x = 0;
                err = true;
            }
        }
        #endregion
        /// <summary>
        /// Replaces Func[StartPos..EndPos] inclusive with the number in square brackets. Rounding
        /// to 8 places and formatting with F9 turn 2.718281828459 into '[2.718281830]'. The
        /// brackets keep the result a single operand: the operator scans step over its sign and
        /// digits, and ParamSelect strips them before parsing. The digits use the current culture's
        /// decimal separator, the same culture Convert.ToSingle parses with.
        /// </summary>
        private void InsertdoubleToStr(ref string Func, int StartPos, int EndPos, double Num)   //double -> String:(X)
        {
            Func = Func.Remove(StartPos, EndPos - StartPos + 1);
            Num = Math.Round(Num, 8);
            string FloatStr = Num.ToString("F9");
            FloatStr = "[" + FloatStr + "]";
            Func = Func.Insert(StartPos, FloatStr);
        }

        /// <summary>
        /// Each call finds and computes one binary operation, or sets IsIt false when none is left.
        /// Priority groups are tried from tightest to loosest: ^, then * and /, then + and -, then
        /// comparisons with | and &amp;. Within a group the leftmost operator is taken, so repeated
        /// calls from CalculateFunc evaluate 'a-b-c' as (a-b)-c. StartPos and EndPos span both
        /// operands and the operator. Scanning starts at index 1 and stops before the last
        /// character, so a sign at either end is never taken as an operator.
        /// </summary>
        private void OperatorDetectCalculate(string Func, out double Res, out int StartPos, out int EndPos, out bool IsIt, out bool err)
        {
            #region Поиск операторов
            //--------------------------------------------------------------
            int i, j;
            string TmpText;
            double x = 0;
            double x2 = 0;
            StartPos = 0;
            EndPos = 0;
            Res = 0;
            IsIt = false;
            err = false;
            //--------------------------------------------------------------
            for (i = 1; i < Func.Length - 1; i++)
            {//***************************** Поиск операторов с минимальным приоритетом ^ *********************
                if (Func[i] == '^')
                {
                    IsIt = true;
                    StartPos = 0;
                    EndPos = 0;
                    j = i;
                    // Finds the left operand's start. When the operator follows ']', it walks back
                    // to the '[' of that bracketed number; otherwise it walks back until the
                    // character before j is an operator. If neither happens before j reaches 0,
                    // the loop ends with StartPos still 0 and the operand begins the string.
                    while (StartPos != j)
                    {
                        if ((Func[i - 1] == ']') && (Func[j] == '[')) { StartPos = j; break; }
                        if ((Func[i - 1] != ']'))
                            if ((Func[j - 1] == '+') || (Func[j - 1] == '-') || (Func[j - 1] == '*')
                                || (Func[j - 1] == '/') || (Func[j - 1] == '|') || (Func[j - 1] == '&') || (Func[j - 1] == '^')
                                || (Func[j - 1] == '<') || (Func[j - 1] == '>') || (Func[j - 1] == '=')) { StartPos = j; break; }
                        j--;
                    }
                    j = i;
                    // Finds the right operand's end, mirroring the left side. It stops at the ']'
                    // closing a bracketed number or at the character before the next operator.
                    // Reaching the last index sets EndPos there, which also ends the loop.
                    while (EndPos != j)
                    {
                        if ((Func[i + 1] == '[') && (Func[j] == ']')) { EndPos = j; break; }
                        if ((Func[i + 1] != '['))
                            if ((Func[j + 1] == '+') || (Func[j + 1] == '-') || (Func[j + 1] == '*')
                                || (Func[j + 1] == '/') || (Func[j + 1] == '|') || (Func[j + 1] == '&') || (Func[j + 1] == '^')
                                || (Func[j + 1] == '<') || (Func[j + 1] == '>') || (Func[j + 1] == '=')) { EndPos = j; break; }
                        j++;
                        if (j == Func.Length - 1) { EndPos = j; }
                    }
                    // The operand texts leave out the brackets. With 'D1^2*3' and D1 at 4, '^' is
                    // at index 2, the left text is 'D1', the right is '2', and the span is 0..3.
                    // Res is 16, so the string becomes '[16.000000000]*3'.
                    if (Func[i - 1] == ']') TmpText = Func.Substring(StartPos + 1, i - StartPos - 2);
                    else TmpText = Func.Substring(StartPos, i - StartPos);
                    ParamSelect(TmpText, out x, out err);		//выбор первого параметра
                    if (err) return;
                    if (Func[i + 1] == '[') TmpText = Func.Substring(i + 2, EndPos - i - 2);
                    else TmpText = Func.Substring(i + 1, EndPos - i);
                    ParamSelect(TmpText, out x2, out err);		//выбор второго параметра
                    if (err) return;
                    Res = MathEx.Pow(x, x2);
                    return;
                }
            }
            for (i = 1; i < Func.Length - 1; i++)
            {//***************************** Поиск операторов со следующим приоритетом * /**********************
                // '*' and '/' form one group taken leftmost first, so '8/2*3' computes the '/'
                // first and gives 12.
                if (Func[i] == '*' || Func[i] == '/')
                {
                    IsIt = true;
                    StartPos = 0;
                    EndPos = 0;
                    j = i;
                    while (StartPos != j)
                    {
                        if ((Func[i - 1] == ']') && (Func[j] == '[')) { StartPos = j; break; }
                        if ((Func[i - 1] != ']'))
                            if ((Func[j - 1] == '+') || (Func[j - 1] == '-') || (Func[j - 1] == '*')
                                || (Func[j - 1] == '|') || (Func[j - 1] == '&') || (Func[j - 1] == '/')
                                || (Func[j - 1] == '<') || (Func[j - 1] == '>') || (Func[j - 1] == '=')) { StartPos = j; break; }
                        j--;
                    }
                    j = i;
                    while (EndPos != j)
                    {
                        if ((Func[i + 1] == '[') && (Func[j] == ']')) { EndPos = j; break; }
                        if ((Func[i + 1] != '['))
                            if ((Func[j + 1] == '+') || (Func[j + 1] == '-') || (Func[j + 1] == '*')
                                || (Func[j + 1] == '|') || (Func[j + 1] == '&') || (Func[j + 1] == '/')
                                || (Func[j + 1] == '<') || (Func[j + 1] == '>') || (Func[j + 1] == '=')) { EndPos = j; break; }
                        j++;
                        if (j == Func.Length - 1) { EndPos = j; }
                    }
                    if (Func[i - 1] == ']') TmpText = Func.Substring(StartPos + 1, i - StartPos - 2);
                    else TmpText = Func.Substring(StartPos, i - StartPos);
                    ParamSelect(TmpText, out x, out err);		//выбор первого параметра
                    if (err) return;
                    if (Func[i + 1] == '[') TmpText = Func.Substring(i + 2, EndPos - i - 2);
                    else TmpText = Func.Substring(i + 1, EndPos - i);
                    ParamSelect(TmpText, out x2, out err);		//выбор второго параметра
                    if (err) return;
                    // A zero divisor stops the evaluation with code 101 instead of computing a
                    // quotient.
                    if (x2 == 0 && Func[i] == '/') { LastErrorCode = 101; LastError = "Ноль в делителе!!! Исключите вероятность деления на ноль"; err = true; return; }
                    switch (Func[i])
                    {
                        case '*':
                            Res = x * x2;
                            break;
                        case '/':
                            Res = x / x2;
                            break;
                    }
                    return;
                }
            }
            for (i = 1; i < Func.Length - 1; i++)
            {//***************************** Поиск операторов со следующим приоритетом + -**********************
                if (Func[i] == '+' || Func[i] == '-')
                {
                    // A '-' right after '[' is the sign of a bracketed number, not subtraction: in
                    // '[-2.000000000]+1' only the '+' is taken.
                    if (Func[i - 1] != '[')
                    {
                        IsIt = true;
                        StartPos = 0;
                        EndPos = 0;
                        j = i;
                        while (StartPos != j)
                        {
                            if ((Func[i - 1] == ']') && (Func[j] == '[')) { StartPos = j; break; }
                            // Only + and - and the comparison and logic characters end an operand
                            // here. When this group runs, the earlier loops have already returned
                            // if any ^, * or / was left in the scanned range.
                            if ((Func[i - 1] != ']'))
                                if ((Func[j - 1] == '+') || (Func[j - 1] == '|') || (Func[j - 1] == '&') || (Func[j - 1] == '-')
                                    || (Func[j - 1] == '<') || (Func[j - 1] == '>') || (Func[j - 1] == '=')) { StartPos = j; break; }
                            j--;
                        }
                        j = i;
                        while (EndPos != j)
                        {
                            if ((Func[i + 1] == '[') && (Func[j] == ']')) { EndPos = j; break; }
                            if ((Func[i + 1] != '['))
                                if ((Func[j + 1] == '+') || (Func[j + 1] == '|') || (Func[j + 1] == '&') || (Func[j + 1] == '-')
                                    || (Func[j + 1] == '<') || (Func[j + 1] == '>') || (Func[j + 1] == '=')) { EndPos = j; break; }
                            j++;
                            if (j == Func.Length - 1) { EndPos = j; }
                        }
                        if (Func[i - 1] == ']') TmpText = Func.Substring(StartPos + 1, i - StartPos - 2);
                        else TmpText = Func.Substring(StartPos, i - StartPos);
                        ParamSelect(TmpText, out x, out err);		//выбор первого параметра
                        if (err) return;
                        if (Func[i + 1] == '[') TmpText = Func.Substring(i + 2, EndPos - i - 2);
                        else TmpText = Func.Substring(i + 1, EndPos - i);
                        ParamSelect(TmpText, out x2, out err);		//выбор второго параметра
                        if (err) return;
                        switch (Func[i])
                        {
                            case '+':
                                Res = x + x2;
                                break;
                            case '-':
                                Res = x - x2;
                                break;
                        }
                        return;
                    }
                }
            }
            for (i = 1; i < Func.Length - 1; i++)
            {//***************************** Поиск операторов с минимальным приоритетом | & < > = **************
                // Only '|' and '&' end an operand in this group. Results are 1 or 0, and values
                // above 0 count as true.
                if (Func[i] == '|' || Func[i] == '&' || Func[i] == '<' || Func[i] == '>' || Func[i] == '=')
                {
                    IsIt = true;
                    StartPos = 0;
                    EndPos = 0;
                    j = i;
                    while (StartPos != j)
                    {
                        if ((Func[i - 1] == ']') && (Func[j] == '[')) { StartPos = j; break; }
                        if ((Func[i - 1] != ']'))
                            if ((Func[j - 1] == '|') || (Func[j - 1] == '&')) { StartPos = j; break; }
                        j--;
                    }
                    j = i;
                    while (EndPos != j)
                    {
                        if ((Func[i + 1] == '[') && (Func[j] == ']')) { EndPos = j; break; }
                        if ((Func[i + 1] != '['))
                            if ((Func[j + 1] == '|') || (Func[j + 1] == '&')) { EndPos = j; break; }
                        j++;
                        if (j == Func.Length - 1) { EndPos = j; }
                    }
                    if (Func[i - 1] == ']') TmpText = Func.Substring(StartPos + 1, i - StartPos - 2);
                    else TmpText = Func.Substring(StartPos, i - StartPos);
                    ParamSelect(TmpText, out x, out err);		//выбор первого параметра
                    if (err) return;
                    if (Func[i + 1] == '[') TmpText = Func.Substring(i + 2, EndPos - i - 2);
                    else TmpText = Func.Substring(i + 1, EndPos - i);
                    ParamSelect(TmpText, out x2, out err);		//выбор второго параметра
                    if (err) return;
                    switch (Func[i])
                    {
                        case '|':
                            if ((x > 0) || (x2 > 0)) Res = 1;
                            else Res = 0;
                            break;
                        case '&':
                            if ((x > 0) && (x2 > 0)) Res = 1;
                            else Res = 0;
                            break;
                        case '<':
                            if (x < x2) Res = 1;
                            else Res = 0;
                            break;
                        case '>':
                            if (x > x2) Res = 1;
                            else Res = 0;
                            break;
                        case '=':
                            // '=' compares the two parsed values exactly, after single-precision
                            // parsing and 8-place rounding of earlier results.
                            if (x == x2) Res = 1;
                            else Res = 0;
                            break;
                    }
                    return;
                }
            }
            #endregion
        }
        /// <summary>
        /// Evaluates the first parenthesis group by calling CalculateFunc recursively on its inside
        /// text, and reports its span, both brackets included, for replacement. IsIt is false when
        /// no '(' appears before the last character. Nesting is counted with f: in '(2*(1+1))+3'
        /// the group spans 0..8, and the inner pair is handled by the recursive call.
        /// </summary>
        private void SkobkiDetectCalculate(string Func, out double Res, out int StartPos, out int EndPos, out bool IsIt, out bool err)
        {//поиск и обработка скобок
            StartPos = 0;
            EndPos = 0;
            Res = 0;
            IsIt = false;
            err = false;
            for (int i = 0; i < Func.Length - 1; i++)
            {
                if (Func[i] == '(')
                {
                    IsIt = true;
                    StartPos = i;
                    int j;
                    int f = 1;
                    j = i;
                    while (Func[j] != ')' || f != 0)
                    {
                        j++;
                        if (Func[j] == '(') f++;
                        if (Func[j] == ')') f--;
                        // Stops before reading past the end: reaching the last character with f
                        // not 0 is reported as a missing closing bracket.
                        if (j >= Func.Length - 1 && f != 0)
                        {
                            LastError = "Нет закрывающей скобки"; err = true;
                            return;
                        }
                    }
                    EndPos = j;
                    // '()' has nothing between the brackets and fails with code 102 and its
                    // position.
                    if (EndPos - StartPos - 1 == 0)
                    {
                        err = true;
                        LastErrorCode = 102;
                        LastError = "Скобки пусты. Позиция " + StartPos.ToString();
                        return;
                    }
                    CalculateFunc(Func.Substring(StartPos + 1, EndPos - StartPos - 1), out Res, out err);
                    return;
                }
            }
        }

        /// <summary>
        /// Tests each position from left to right with names of 1 to 7 characters, shortest first.
        /// A match followed by '(' ends the search at once. A match without '(' lets longer names
        /// at the same position overwrite res, and the next iteration then stops with StartPos
        /// kept. So 'exp(x)' first matches 'e' and then 'exp' wins, while 'sinh(x)' passes 'sin'
        /// and ends on 'sinh'. Letters are matched anywhere in the text, not only at word starts.
        /// </summary>
        private void FuncDetect(string Func, out int StartPos, out string res, out bool IsIt)
        {//детектор стандартных функций типа sin, cos и т.д.
            string TmpText = "";
            IsIt = false;
            res = "";
            StartPos = 0;
            for (int l1 = Func.Length, i = 0; i < l1; i++)
            {//***************   быстрые   ***************
                // IsIt is checked at the top, so a match from the previous position ends the loop
                // before StartPos moves on.
                if (IsIt) break; else StartPos = i;
                TmpText = (Func.Substring(StartPos, 1));

                if (TmpText == ("e")) { res = "e"; IsIt = true; }
                if (TmpText == ("!")) { res = "!"; IsIt = true; }
                if (IsIt == true && (l1 - StartPos) > 1 && Func[StartPos + 1] == '(') break;
                if ((l1 - StartPos) > 1)
                {
                    TmpText = (Func.Substring(StartPos, 2));
                    if (TmpText == ("tg")) { res = "tg"; IsIt = true; }
                    if (TmpText == ("lg")) { res = "lg"; IsIt = true; }
                    if (TmpText == ("ln")) { res = "ln"; IsIt = true; }
                    if (TmpText == ("pi")) { res = "pi"; IsIt = true; }
                    if (IsIt == true && ((l1 - StartPos) > 2 && Func[StartPos + 2] == '(')) break;
                }
                if ((l1 - StartPos) > 2)
                {
                    TmpText = (Func.Substring(StartPos, 3));
                    if (TmpText == ("cos")) { res = "cos"; IsIt = true; }
                    if (TmpText == ("tgh")) { res = "tgh"; IsIt = true; }
                    if (TmpText == ("exp")) { res = "exp"; IsIt = true; }
                    // Some names recognized here, such as 'sqr', 'ctg', 'mod' and 'log', have no
                    // computation in StandartFuncResult. With a bracket after them they are
                    // rejected with code 107.
                    if (TmpText == ("sqr")) { res = "sqr"; IsIt = true; }

                    if (TmpText == ("sin")) { res = "sin"; IsIt = true; }
                    if (TmpText == ("ctg")) { res = "ctg"; IsIt = true; }
                    if (TmpText == ("mod")) { res = "mod"; IsIt = true; }
                    if (TmpText == ("abs")) { res = "abs"; IsIt = true; }
                    if (TmpText == ("log")) { res = "log"; IsIt = true; }
                    if (IsIt == true && ((l1 - StartPos) > 3 && Func[StartPos + 3] == '(')) break;
                }
                if ((l1 - StartPos) > 3)
                {
                    TmpText = (Func.Substring(StartPos, 4));
                    if (TmpText == ("cosh")) { res = "cosh"; IsIt = true; }
                    if (TmpText == ("sinh")) { res = "sinh"; IsIt = true; }
                    if (TmpText == ("sqrt")) { res = "sqrt"; IsIt = true; }
                    if (IsIt == true && ((l1 - StartPos) > 4 && Func[StartPos + 4] == '(')) break;
                }
                if ((l1 - StartPos) > 4)
                {
                    TmpText = (Func.Substring(StartPos, 5));
                    if (TmpText == ("round")) { res = "round"; IsIt = true; }
                    if (TmpText == ("arctg")) { res = "arctg"; IsIt = true; }
                    if (IsIt == true && ((l1 - StartPos) > 5 && Func[StartPos + 5] == '(')) break;
                }
                if ((l1 - StartPos) > 5)
                {
                    TmpText = (Func.Substring(StartPos, 6));
                    if (TmpText == ("arcsin")) { res = "arcsin"; IsIt = true; }
                    if (TmpText == ("arccos")) { res = "arccos"; IsIt = true; }
                    if (TmpText == ("arctgh")) { res = "arctgh"; IsIt = true; }
                    if (TmpText == ("arcctg")) { res = "arcctg"; IsIt = true; }
                    if (TmpText == ("random")) { res = "random"; IsIt = true; }
                    if (IsIt == true && ((l1 - StartPos) > 6 && Func[StartPos + 6] == '(')) break;
                }
                if ((l1 - StartPos) > 6)
                {
                    TmpText = (Func.Substring(StartPos, 7));
                    if (TmpText == ("arcsinh")) { res = "arcsinh"; IsIt = true; }
                    if (TmpText == ("arccosh")) { res = "arccosh"; IsIt = true; }
                    if (IsIt == true && ((l1 - StartPos) > 7 && Func[StartPos + 7] == '(')) break;
                }
            }
        }

        /// <summary>
        /// Computes the function or constant named Mask at StartPos and sets EndPos to the last
        /// character to replace. 'pi' and 'e' return at once, with EndPos on the name's last
        /// letter. Any other name needs '(' directly after it; its argument up to the matching ')'
        /// is evaluated with CalculateFunc and the function is applied. For 'sqrt(16)+1' the
        /// argument is '16', Res is 4 and the span is 0..7.
        /// </summary>
        private void StandartFuncResult(string Func, int StartPos, string Mask, out double Res, out int EndPos, out bool err)
        {//вычисление стандартных функций
            err = false;
            int p = StartPos;
            Res = 0;
            int i, j;
            i = Mask.Length;
            EndPos = StartPos + i - 1;
            if (Mask == ("pi")) { Res = MathEx.PI; err = false; return; };
            if (Mask == ("e")) { Res = MathEx.E; err = false; return; };
            EndPos = 0;
            // There must be room for '(' plus at least one character after the name: 'sin(' of
            // length 4 gives 0+3 >= 3 and fails with code 103.
            if (p + i >= Func.Length - 1)
            {
                LastErrorCode = 103;
                LastError = "Функция " + Mask + " не имеет параметров в скобках";
                err = true;
                return;
            }
            if (Func[p + i] == '(')
            {									//Если найдена стандартная функция
                j = 1;
                i = p + i;
                // Counts nesting with j from the opening bracket, so the argument ends at the ')'
                // that matches it, not at the first ')'.
                while (Func[i] != ')' || j != 0)						//Выделяем скобку соответствующую основной скобке
                {
                    i++;
                    if (Func[i] == '(') j++;
                    if (Func[i] == ')') j--;
                    if ((i >= Func.Length - 1) && (j != 0))	//Если не нашлась закрывающая скобка
                    {
                        LastErrorCode = 104;
                        LastError = "Нет закрывающей скобки";
                        err = true;
                        return;
                    }
                }
                double x = 0;
                // 'sin()' has no argument text and fails with code 105.
                if (i - (p + Mask.Length + 1) == 0)
                {
                    err = true;
                    LastErrorCode = 105;
                    LastError = "Функция " + Mask + " не имеет параметра в скобках. Позиция " + StartPos.ToString();
                    return;
                }
                CalculateFunc(Func.Substring(p + Mask.Length + 1, i - (p + Mask.Length + 1)), out x, out err);
                if (err) return;
                EndPos = i;
                // err works as a marker from here on. Each supported name clears it, so if it is
                // still true after the checks, the name has no computation and code 107 follows.
                err = true;
                try
                {
                    // Logical not: an argument of 0 or below gives 1, above 0 gives 0.
                    if (Mask == ("!")) { if (x > 0) Res = 0; else Res = 1; err = false; return; };
                    if (Mask == "lg") { Res = MathEx.Log10(x); err = false; return; }
                    if (Mask == "ln") { Res = MathEx.Log(x); err = false; return; }
                    if (Mask == "cos") { Res = MathEx.Cos(x); err = false; return; }
                    if (Mask == "sin") { Res = MathEx.Sin(x); err = false; return; }
                    if (Mask == "tg") { Res = MathEx.Tan(x); err = false; return; }
                    if (Mask == "cosh") { Res = MathEx.Cosh(x); err = false; return; }
                    if (Mask == "sinh") { Res = MathEx.Sinh(x); err = false; return; }
                    if (Mask == "tgh") { Res = MathEx.Tanh(x); err = false; return; }
                    if (Mask == "exp") { Res = MathEx.Exp(x); err = false; }
                    // Converting to decimal throws for NaN, infinities and values beyond decimal
                    // range, which ends up as code 106 below.
                    if (Mask == "abs") { Res = (double)MathEx.Abs((decimal)x); err = false; return; }
                    if (Mask == "sqrt") { Res = MathEx.Sqrt(x); err = false; return; }
                    if (Mask == "round") { Res = MathEx.Round(x); err = false; return; }
                    if (Mask == "arctg") { Res = MathEx.Atan(x); err = false; return; }
                    if (Mask == "arccos") { Res = MathEx.Acos(x); err = false; return; }
                    if (Mask == "arcsin") { Res = MathEx.Asin(x); err = false; return; }
                }
                catch (Exception Err)
                {
                    // Any exception from a math call becomes code 106, with the exception message
                    // added to the text.
                    err = true;
                    LastErrorCode = 106;
                    LastError = "Ошибка вычисления функции " + Mask + ": " + Err.Message;
                    return;
                }
                if (err)
                {
                    LastErrorCode = 107;
                    LastError = "Функция " + Mask + " программой не поддерживается. Позиция " + StartPos.ToString();
                    return;
                }
            }
            else
            {
                // A name not followed by '(' other than pi and e is reported as an unknown
                // constant: in 'sinD1', 'sin' is found with 'D' after it, giving code 108.
                LastErrorCode = 108;
                LastError = "Неизвестная константа. Позиция " + StartPos.ToString(); err = true; return;
            }
        }

        /// <summary>
        /// Evaluates formula text by rewriting it. Every function call and constant is computed
        /// first, arguments recursively, and replaced by a bracketed number; then each parenthesis
        /// group; then the binary operations one at a time by priority. The single operand left is
        /// read by ParamSelect into Res. For '2*(D1+1)' with D1 at 3, the bracket pass gives
        /// '2*[4.000000000]', the operator pass gives '[8.000000000]', and ParamSelect returns 8.
        /// On failure err is true and LastError holds the reason.
        /// </summary>
        private void CalculateFunc(string Func, out double Res, out bool err)
        {
            err = false;
            int k, i;
            string j;
            bool Changed = false;
            try
            {
                do
                {   //****Ищем стандартные функции****
                    // The function pass runs before the bracket pass, so 'sin(D1)' is consumed
                    // whole here rather than leaving '(D1)' for the next loop.
                    FuncDetect(Func, out k, out j, out Changed);
                    if (Changed == true)
                    {
                        StandartFuncResult(Func, k, j, out Res, out i, out err);
                        if (err) return;
                        InsertdoubleToStr(ref Func, k, i, Res);  //Сохраняем результат выполнения								
                    }
                }
                while (Changed);
                do
                {   //****Ищем скобки****
                    // Each group found is evaluated and replaced, so the loop ends once no '(' is
                    // left in the scanned range.
                    SkobkiDetectCalculate(Func, out Res, out k, out i, out Changed, out err);
                    if (err) return;
                    if (Changed == true)
                    {
                        InsertdoubleToStr(ref Func, k, i, Res);  //Сохраняем результат выполнения								
                    }
                }
                while (Changed);
                do
                {   //****Основная математическая часть****
                    // Each pass replaces one operation with its bracketed result, so the text
                    // shrinks until no operator is found.
                    OperatorDetectCalculate(Func, out Res, out k, out i, out Changed, out err);
                    if (err) return;
                    if (Changed == true)
                    {
                        InsertdoubleToStr(ref Func, k, i, Res);  //Сохраняем результат выполнения								
                    }
                }
                while (Changed);
                // Whatever remains, a bracketed number, a literal or a name, is resolved here.
                // Text that is not a single operand is normally not found and fails with code 100.
                ParamSelect(Func, out Res, out err);
            }
            catch (Exception err2)
            {
                // Unexpected exceptions get a message but leave LastErrorCode at its previous
                // value.
                LastError = "Неизвестная ошибка. Exception " + err2.Message;
                Res = 0;
                err = true;
            }
        }
    }
}
