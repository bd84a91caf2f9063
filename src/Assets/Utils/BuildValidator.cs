/*
 * Runs the checks for a release build and reports whether all of them passed. One marker attribute
 * must appear on some public method in the assembly holding Editor. No public method in this
 * project's assembly may carry DebugBreakAttribute. The Unity module's build flags must describe a
 * release build. Each check logs its own failures through Debug.LogError.
 */
using System;
using System.Linq;
using System.Reflection;
using Brarario;
using UnityEditor;
using UnityEngine;

namespace Assets.Utils {

    static class BuildValidator {

        /// <summary>
        /// Uses &amp;= rather than &amp;&amp; so every check runs and logs its failures. The first
        /// error set is the one returned.
        /// </summary>
        public static bool Validate(out string error) {
            var ok = checkEditor(out error);
            ok &= checkAssembly(typeof(BuildInfo).Assembly, out string assemblyError);
            ok &= checkBuildData("Unity Module", Brarario.Unity.BuildInfo.Data, out string buildDataError);
            // Keeps the first non-null message in check order. If only checkBuildData fails, error
            // stays null, because that method never sets a message.
            error = error ?? assemblyError ?? buildDataError;
            return ok;
        }

        static bool checkEditor(out string error) {
            error = null;
            // The check passes as soon as any single public method carries the attribute.
            MethodInfo method = findMethod(typeof(Editor).Assembly, m => {
                return m.GetCustomAttribute<ObfuscationAttribute>() != null;
            });
            if (method == null) {
                error = "Not obfuscated!";
                Debug.LogError(error);
                return false;
            }
            return true;
        }

        static bool checkAssembly(Assembly assembly, out string error) {
            error = null;
            // Only the first marked method found is named in the message.
            MethodInfo method = findMethod(assembly, m => {
                return m.GetCustomAttributes<DebugBreakAttribute>().Any();
            });
            if (method != null) {
                error = $"Found debugging breakpoint in {method.DeclaringType}::{method.Name}()";
                Debug.LogError(error);
                return false;
            }
            return true;
        }

        static bool checkBuildData(string name, BuildInfoData buildData, out string error) {
            error = null;
            // A dev build returns at once, so the remaining flags are neither checked nor logged.
            if (buildData.IsDevBuild) {
                Debug.LogError($"Module {name} is marked as dev build.");
                return false;
            }
            // The remaining flags are all checked, so each mismatch gets its own log line.
            bool ok = true;
            if (buildData.IsEditor) {
                Debug.LogError($"Module {name} is marked as editor.");
                ok = false;
            }
            if (buildData.IsMod) {
                Debug.LogError($"Module {name} is marked as mod.");
                ok = false;
            }
            if (!buildData.IsRelease) {
                Debug.LogError($"Module {name} is not marked as release.");
                ok = false;
            }
            if (buildData.IsDebug) {
                Debug.LogError($"Module {name} is marked as debug.");
                ok = false;
            }
            return ok;
        }

        static MethodInfo findMethod(Assembly assembly, Predicate<MethodInfo> predicate) {
            foreach (Type type in assembly.GetTypes()) {
                // GetMethods with no binding flags returns only public methods, inherited ones
                // included, so private methods are never inspected.
                foreach (MethodInfo method in type.GetMethods()) {
                    if (predicate(method)) {
                        return method;
                    }
                }
            }
            return null;
        }

    }

}
