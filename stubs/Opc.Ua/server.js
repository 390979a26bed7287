// Test server for the Opc.Ua stand-in: node-opcua's own OPC UA server on this machine.
// node server.js PORT [--user NAME:PASSWORD] [--references N] Plant/Temp=Double Plant/Counts=Int32[3] Plant/Back>Plant
// Objects and variables go into the server's own namespace with string node ids (ns=1;s=Plant.Temp),
// each variable holding a value of its type; "Plant/Back>Plant" adds an object Back in Plant that
// organizes Plant, a cycle. With --references, a browse reply holds at most N references and a
// continuation point for the rest. Prints its endpoint and certificate path when ready.
const opcua = require("node-opcua");

const [port, ...args] = process.argv.slice(2);
const option = (name) => (args[0] === name ? args.splice(0, 2)[1] : null);
const user = option("--user")?.split(":");
const references = Number(option("--references"));
const samples = { Boolean: true, String: "text", DateTime: new Date(), LocalizedText: "text", ByteString: Buffer.from("text") };

(async () => {
    const server = new opcua.OPCUAServer({
        port: Number(port),
        allowAnonymous: !user,
        userManager: user ? { isValidUser: (name, password) => name === user[0] && password === user[1] } : undefined,
        securityModes: [opcua.MessageSecurityMode.None, opcua.MessageSecurityMode.Sign, opcua.MessageSecurityMode.SignAndEncrypt],
        securityPolicies: [opcua.SecurityPolicy.None, opcua.SecurityPolicy.Basic256Sha256]
    });
    if (references) {
        const browse = server._on_BrowseRequest;
        server._on_BrowseRequest = function (message, channel) {
            message.request.requestedMaxReferencesPerNode = Math.min(message.request.requestedMaxReferencesPerNode || references, references);
            return browse.call(this, message, channel);
        };
    }
    await server.initialize();
    const addressSpace = server.engine.addressSpace;
    const namespace = addressSpace.getOwnNamespace();
    const objects = {};
    const object = (names) => names.reduce((parent, name, i) => {
        const id = names.slice(0, i + 1).join(".");
        return (objects[id] = objects[id] || namespace.addObject({ organizedBy: parent, browseName: name, nodeId: "s=" + id }));
    }, addressSpace.rootFolder.objects);
    for (const arg of args) {
        const [, path, target, type, length] = arg.match(/^(.+?)(?:>(.+)|=(\w+)(?:\[(\d+)\])?)$/);
        const names = path.split("/");
        if (target) {
            object(names).addReference({ referenceType: "Organizes", nodeId: object(target.split("/")) });
            continue;
        }
        const dataType = opcua.DataType[type];
        const sample = type in samples ? samples[type] : 7;
        namespace.addVariable({
            componentOf: object(names.slice(0, -1)),
            browseName: names[names.length - 1],
            nodeId: "s=" + names.join("."),
            dataType: type,
            valueRank: length ? 1 : -1,
            arrayDimensions: length ? [Number(length)] : undefined,
            value: new opcua.Variant({
                dataType,
                arrayType: length ? opcua.VariantArrayType.Array : opcua.VariantArrayType.Scalar,
                value: length ? Array(Number(length)).fill(sample) : sample
            })
        });
    }
    await server.start();
    console.log("endpoint " + server.getEndpointUrl());
    console.log("certificate " + server.certificateFile);
})().catch((err) => {
    console.error(err);
    process.exit(1);
});
